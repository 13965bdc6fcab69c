using System;
using UnityEngine;

namespace MyColors
{
    /// <summary>
    /// Gives each level a theme, cycling through the array, and tells the painters when it applies.
    /// </summary>
    public class ThemeManager : Singleton<ThemeManager>
    {
        [SerializeField] private ColorTheme[] themes;

        public ColorTheme CurrentTheme => themes[Game.Instance.Level % themes.Length];

        public event Action<ColorTheme> EventOnThemeChanged;

        protected override void Awake()
        {
            base.Awake();
            // A new helix brings new rings, so they are painted too.
            Helix.Instance.EventOnHelixGenerated += OnThemeChanged;
            // The first read loads the saved level, so only later changes repaint.
            _ = Game.Instance.Level;
            Game.Instance.EventOnLevelChanged += (level) => OnThemeChanged();
        }

        private void OnThemeChanged()
        {
            EventOnThemeChanged?.Invoke(CurrentTheme);
        }
    }
}
