// Stand-in for the engine (UnityEngine): not the real engine; only what this game's code calls.
namespace UnityEngine
{
    public enum ParticleSystemCustomData { Custom1, Custom2 }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

    /// <summary>
    /// No particles are simulated: it keeps the settings the game writes and whether it plays
    /// (from Play until main.duration has passed, or until Stop when looping).
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        float m_duration = 1, m_start;
        bool m_loop, m_playing;
        MinMaxGradient m_startColor = new MinMaxGradient(Color.white);
        MinMaxCurve m_startSpeed = 5, m_rate = 10;
        Burst[] m_bursts = new Burst[0];
        MinMaxGradient[] m_custom = new MinMaxGradient[2];
        /// <summary>How many times Play was called, for a reader.</summary>
        public int playCount;

        public bool isPlaying => m_playing && (m_loop || Time.time - m_start < m_duration);
        public bool isStopped => !isPlaying;
        /// <summary>
        /// Only this system starts, unlike Unity, whose Play also starts child particle systems by
        /// default.
        /// </summary>
        public void Play()
        {
            m_playing = true;
            m_start = Time.time;
            playCount++;
            Engine.Say("particles " + gameObject.name);
        }
        public void Stop() => m_playing = false;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public CustomDataModule customData => new CustomDataModule(this);

        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem s) { this.s = s; }
            public float duration { get => s.m_duration; set => s.m_duration = value; }
            public bool loop { get => s.m_loop; set => s.m_loop = value; }
            public MinMaxGradient startColor { get => s.m_startColor; set => s.m_startColor = value; }
            public MinMaxCurve startSpeed { get => s.m_startSpeed; set => s.m_startSpeed = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem s) { this.s = s; }
            public MinMaxCurve rateOverTime { get => s.m_rate; set => s.m_rate = value; }
            public int burstCount => s.m_bursts.Length;
            public void SetBurst(int index, Burst burst)
            {
                if (index >= s.m_bursts.Length) System.Array.Resize(ref s.m_bursts, index + 1);
                s.m_bursts[index] = burst;
            }
        }

        public struct CustomDataModule
        {
            readonly ParticleSystem s;
            internal CustomDataModule(ParticleSystem s) { this.s = s; }
            public void SetColor(ParticleSystemCustomData stream, MinMaxGradient gradient) => s.m_custom[(int)stream] = gradient;
            public MinMaxGradient GetColor(ParticleSystemCustomData stream) => s.m_custom[(int)stream];
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin, colorMax;
            public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            /// <summary>The single colour (kept as colorMax).</summary>
            public Color color { get => colorMax; set => colorMax = value; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct Burst
        {
            public float time;
            public short count;
            public Burst(float time, short count) { this.time = time; this.count = count; }
        }
    }
}
