/*
 * Pairs a top colour and a bottom colour in a struct the engine can serialize with other fields.
 */
using System;
using UnityEngine;

namespace MyColors
{
    [Serializable]
    public struct Gradient
    {
        public Color top;
        public Color bottom;

        public Gradient(Color top, Color bottom)
        {
            this.top = top;
            this.bottom = bottom;
        }
    }
}
