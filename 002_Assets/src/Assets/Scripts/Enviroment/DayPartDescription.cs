/*
 * Serializable inspector data for one part of the day: sky top and bottom colours, a sprite tint,
 * four animation curves and a length, held in private serialized fields and exposed only through
 * read-only properties.
 */
using UnityEngine;

namespace Assets.Scripts.Enviroment {
    [System.Serializable]
    public class DayPartDescription {
        [SerializeField]
        private Color _skyColor;
        [SerializeField]
        private Color _skyBottomColor;
        [SerializeField]
        private Color _spritesColor;
        /// <summary>
        /// AnimationCurve is a reference type, so the getters return these same curve objects, and
        /// editing a returned curve changes it for every holder of this description.
        /// </summary>
        [SerializeField]
        private AnimationCurve _trailEffectCurve;
        [SerializeField]
        private AnimationCurve _particlesEffectCurve;
        [SerializeField]
        private AnimationCurve _colorEffectCurve;
        [SerializeField]
        private AnimationCurve _gradientOffset;
        /// <summary>
        /// Length has no unit or range check here, so zero or negative values set in the inspector
        /// pass through unchanged.
        /// </summary>
        [SerializeField]
        private float _length;

        public Color SkyColor
        {
            get
            {
                return _skyColor;
            }
        }

        public Color SkyBottomColor
        {
            get
            {
                return _skyBottomColor;
            }
        }

        public Color SpritesColor
        {
            get
            {
                return _spritesColor;
            }
        }

        public AnimationCurve ParticlesEffectCurve
        {
            get
            {
                return _particlesEffectCurve;
            }
        }

        public AnimationCurve TrailEffectCurve
        {
            get
            {
                return _trailEffectCurve;
            }
        }

        public AnimationCurve ColorEffectCurve
        {
            get
            {
                return _colorEffectCurve;
            }
        }

        public AnimationCurve GradientOffset
        {
            get
            {
                return _gradientOffset;
            }
        }

        public float Length
        {
            get
            {
                return _length;
            }
        }
    }
}
