using System;
using UnityEngine;

namespace MyColors
{
    [Serializable]
    public class ColorTheme
    {
        public Gradient ball;
        public Gradient background;
        public Color cylinder;
        public Color gap;
        public Color helix;
        public Color indicator;
        public Color ruby;
    }
}
