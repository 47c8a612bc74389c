/*
 * Pairs a Material with an attribute name and a float value, serializable for Unity.
 */
using System;
using UnityEngine;

namespace Dradato.Unity.Components.StateMachine
{
    [Serializable]
    public struct LinkedMaterialSetup 
    {
        public Material material;
        public string attribute;
        public float value;
    }
}
