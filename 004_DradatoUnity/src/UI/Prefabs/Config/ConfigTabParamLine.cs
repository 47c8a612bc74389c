/*
 * One editable configuration row. setup binds it to a parameter and shows a toggle for bool types
 * or a text field for other types. updateValue marks the row dirty, save writes the widget back
 * through setParam, and reset reloads the stored value. The label shows a bold asterisk while the
 * row is dirty. Awake must run before setup, since setup uses the widgets that Awake finds.
 */
using UnityEngine;

using ZenmeTra.Logging;
using ZenmeTra.XML.Common;
using ZenmeTra.XML.Config;
using UnityEngine.UI;

using System;
namespace Dradato.Unity.UI.Prefabs.Config
{
	public class ConfigTabParamLine : AbstractConfigPanelLine
	{
		// Properties:
		public string ParamName { get { return paramName; } }
		public Button Button { get { return actionButton; } }

		// Private Variables:
		private string paramName;
		private string paramType;

		private Text textLabel;
		private InputField inputValue;
		private Toggle toggleBool;
		private Button actionButton;
		private AbstractParametrizableClass paramClass;

		// Inspector Variables:
		public bool enableButton = false;
		public bool interactable = true;

		protected void Awake()
		{
			// GetComponentInChildren returns the first match on this object or its active
			// children, so each widget must be active in the prefab when Awake runs; a missing one
			// throws.
			textLabel = GetComponentInChildren<Text>();
			inputValue = GetComponentInChildren<InputField>();
			toggleBool = GetComponentInChildren<Toggle>();
			actionButton = GetComponentInChildren<Button>();

			if (textLabel == null)
			{
				throw new System.ApplicationException("Prefab " + gameObject.name + " is broken. 'Label' not found!");
			}
			if (inputValue == null)
			{
				throw new System.ApplicationException("Prefab " + gameObject.name + " is broken. 'InputField' not found!");
			}
			if (toggleBool == null)
			{
				throw new System.ApplicationException("Prefab " + gameObject.name + " is broken. 'Toggle' not found!");
			}
			if (actionButton == null)
			{
				throw new System.ApplicationException("Prefab " + gameObject.name + " is broken. 'Button' not found!");
			}
		}

		protected void Start()
        {
			// The interactable flag locks all three widgets, and a locked row never shows the
			// dirty asterisk.
			inputValue.interactable = interactable;
			toggleBool.interactable = interactable;
			actionButton.interactable = interactable;

			if(!enableButton)
            {
				actionButton.gameObject.SetActive(false);
			}
		}

		protected void updateLabel()
		{
			string labelText = paramName + " :";
			// Example: paramName "Port" on a dirty row gives "<b>* </b>Port :", which renders as
			// rich text.
			if (isDirty && interactable == true)
			{
				labelText = "<b>* </b>" + labelText;
			}

			textLabel.text = labelText;
		}

		public override void setup(AbstractParametrizableClass paramClass,string paramname)
		{
			this.paramClass = paramClass;
			paramName = paramname;
			// The type string chooses the input: "double" or "float" allows decimals, "int" allows
			// integers, "bool" switches to the toggle, and any other type takes free text.
			paramType = paramClass.Params[paramname].type;

			updateLabel();

			if ("double".Equals(paramType) || "float".Equals(paramType))
			{
				inputValue.characterValidation = InputField.CharacterValidation.Decimal;
			}
			if ("int".Equals(paramType))
			{
				inputValue.characterValidation = InputField.CharacterValidation.Integer;
			}
            if ("bool".Equals(paramType))
            {
                toggleBool.gameObject.SetActive(true);
                inputValue.gameObject.SetActive(false);
                // Boolean.Parse accepts only "true" or "false" in any letter case and throws on
                // any other stored value.
                toggleBool.isOn = Boolean.Parse(paramClass.Params[paramname].value);
            }
            else
            {
                toggleBool.gameObject.SetActive(false);
                inputValue.gameObject.SetActive(true);
                inputValue.text = paramClass.Params[paramname].value;
            }			
		}

        public void updateValue(object newvalue)
        {
            // The row is marked dirty before the new value is shown. newvalue must not be null,
            // since its type and text are read.
            isDirty = true;
            updateLabel();

            Debug.LogError("updateValue: " + newvalue + " "+newvalue.GetType().Name);
            if ("bool".Equals(paramType))
            {
                toggleBool.isOn = Boolean.Parse(newvalue.ToString());
            }
            else
            {
                inputValue.text = newvalue.ToString();
            }
        }

        public override void save()
        {
			if ("bool".Equals(paramType))
			{
				// A bool is stored as "True" or "False", which Boolean.Parse reads back in setup
				// and reset.
				paramClass.setParam(paramName, toggleBool.isOn + "");
			}
			else
			{
				paramClass.setParam(paramName, inputValue.text);
			}

			isDirty = false;
			updateLabel();
		}

		public override void reset()
        {
            if ("bool".Equals(paramType))
            {
                toggleBool.isOn = Boolean.Parse(paramClass.Params[paramName].value);
            }
            else
            {
                inputValue.text = paramClass.Params[paramName].value;
            }
			
            isDirty = false;
            updateLabel();
		}

        public override void resetToSystemDefaults()
        {
            // Behaves the same as reset: the row reloads whatever the parameter class now holds.
            reset();
		}
	}
}
