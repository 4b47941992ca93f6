// Stand-in for Unity UI (UnityEngine.UI): Graphic, Image, Slider.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite overrideSprite;
        public float fillAmount = 1f;
    }

    public class Slider : Behaviour
    {
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        private float _value;

        /// Clamped to the range and rounded when wholeNumbers is set.
        public float value
        {
            get { return _value; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                _value = wholeNumbers ? Mathf.Round(v) : v;
            }
        }
    }
}
