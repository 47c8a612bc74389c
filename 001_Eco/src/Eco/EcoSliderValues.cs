/*
 * Immutable setup of one calc view slider: its id, its range from Min to Max, whether it moves in
 * whole steps, its start value and optional snap steps, all fixed in the constructor.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Eco
{
    public class EcoSliderValues
    {
        public string Id { get { return id; } }
        public float Min { get { return min; } }
        public float Max { get { return max; } }
        public bool WholeStep { get { return wholeStep; } }
        public float StartValue { get { return startValue; } }
        public bool CustomSteps { get { return customSteps; } }
        public float[] CustomSnapSteps { get { return customSnapSteps; } }

        private string id;
        private float min, max, startValue;
        private bool wholeStep, customSteps;
        private float[] customSnapSteps;

        /// <summary>
        /// The parser passes a snap step array only when _customSteps is true, and null otherwise.
        /// </summary>
        public EcoSliderValues(string _id, float _min, float _max, bool _whole, float _startValue, bool _customSteps, float[] _customSnapSteps = null)
        {
            id = _id;
            min = _min;
            max = _max;
            wholeStep = _whole;
            startValue = _startValue;
            customSteps = _customSteps;
            customSnapSteps = _customSnapSteps;
        }
    }
}
