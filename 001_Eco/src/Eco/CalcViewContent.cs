/*
 * Holds the parsed calc view, with its labelled texts keyed by name and its slider setups in
 * document order. The parser fills it in one step through the two-argument constructor.
 */
using Eco.XML;
using System.Collections.Generic;
using UnityEngine;

namespace Eco
{
    namespace XML
    {
        public class CalcViewContent
        {
            public Dictionary<string, EcoLabel> Infos { get { return infos; } }
            public List<EcoSliderValues> Sliders { get { return sliders; } }

            private Dictionary<string, EcoLabel> infos = new Dictionary<string, EcoLabel>();

            private List<EcoSliderValues> sliders = new List<EcoSliderValues>();

            public CalcViewContent()
            {

            }

            /// <summary>
            /// Stores the passed collections themselves in place of the empty defaults.
            /// </summary>
            public CalcViewContent(Dictionary<string, EcoLabel> _infos, List<EcoSliderValues> _sliders)
            {
                infos = _infos;
                sliders = _sliders;
            }
        }
    }
}
