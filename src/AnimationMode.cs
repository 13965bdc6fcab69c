public enum AnimationMode
{
    PingPong,
    Loop
}
