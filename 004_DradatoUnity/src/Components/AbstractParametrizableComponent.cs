/*
 * Sets and reads a component's fields by name through reflection, using values parsed from an XML
 * config. A subclass lists the field names and type tags it accepts. parametrize looks up each
 * name in the given parameter set, turns its string value into the tagged type, and writes it to
 * the same-named public or private instance field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using ZenmeTra.XML.Common;
using Dradato.Unity.Model.Common;

namespace Dradato.Unity.Components {
	
	/// <summary>
	/// Abstract class AbstractParametrizableComponent is an abstraction for all components that are to be parametrized from an
	/// xml config file. Like 'ObjectRotation'.
	/// </summary>
	public abstract class AbstractParametrizableComponent : MonoBehaviour {

		private static BindingFlags fieldInfoFlags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		/// <summary>
		/// Both methods reuse this as scratch space, so it holds whichever field was looked up
		/// last.
		/// </summary>
		private FieldInfo fieldInfo;

		abstract public List<ParamNameTypePair> AllowedParams {get;}
			
		virtual public object getParamValue(string paramName){
			this.fieldInfo = this.GetType().GetField(paramName, fieldInfoFlags);
			return this.fieldInfo.GetValue(this);
		}

		virtual public void parametrize(AbstractParametrizableClass apc) {
			foreach (ParamNameTypePair allowedParam in AllowedParams) {
				this.fieldInfo = this.GetType().GetField(allowedParam.name, fieldInfoFlags);
				ParamValueTypePair currentParamValueTypePair = apc.Params[allowedParam.name];

				Type targetType = typeof(string);
				object val = currentParamValueTypePair.value;
				
				// An unknown type tag leaves the target as string, so the raw text is assigned
				// unchanged.
				if(allowedParam.type.Equals("bool")){
					targetType = typeof(bool);
				} else if (allowedParam.type.Equals("int")) {
					targetType = typeof(int);
				} else if (allowedParam.type.Equals("float")) {
					targetType = typeof(float);
				} else if (allowedParam.type.Equals("double")) {
					targetType = typeof(double);
				} else if (allowedParam.type.Equals("Vector2")) {
					targetType = typeof(Vector2);
					String[] parts = currentParamValueTypePair.value.Split(',');
					// "1.5,2" becomes (1.5, 2). Parsing uses the invariant culture, so a dot is
					// the decimal separator whatever the device locale.
					val = new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
				} else if (allowedParam.type.Equals("xmlNode") && allowedParam.name.Equals("nodeCamera")){
					targetType = fieldInfo.FieldType;
					val = new NodeCamera(currentParamValueTypePair.innerNode);
				}
				
				// Convert.ChangeType with the invariant culture turns text such as "true", "3" or
				// "0.25" into bool, int or float. The Vector2 built above already has its target
				// type and is returned as it is.
				this.fieldInfo.SetValue(this, Convert.ChangeType(val,targetType, CultureInfo.InvariantCulture));
			}
		}

	}

}
