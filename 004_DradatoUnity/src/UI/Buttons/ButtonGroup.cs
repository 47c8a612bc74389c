/*
 * Holds a list of buttons and applies one selection policy to them: Radio keeps one button
 * selected, RadioOrNone allows at most one, and Checkbox lets each button toggle on its own.
 * selectButton updates the chosen button and, in both radio modes, clears every other one;
 * handlers add and remove buttons through addButton and removeButton.
 */
using System.Collections.Generic;
using UnityEngine;
using Dradato.Unity.Debugging;

namespace Dradato.Unity.UI.Buttons {
	public class ButtonGroup {
		public enum GroupType {
			Radio, RadioOrNone, Checkbox
		};
		
		private GroupType groupType;
		private List<AbstractExtendedButton> buttons;

		/// <summary>
		/// A destroyed button compares equal to null in Unity, and meeting one makes the whole
		/// result an empty list. In Radio mode the scan stops at the first selected button.
		/// </summary>
		public List<AbstractExtendedButton> SelectedButtons {
			get{
				List<AbstractExtendedButton> selectedButtons = new List<AbstractExtendedButton>();
			
				foreach (AbstractExtendedButton currentButton in buttons) {
					//button destroyed
					if(currentButton == null){
						return new List<AbstractExtendedButton>();
					}
					if(currentButton.IsSelected){
						selectedButtons.Add(currentButton);
						if(groupType == GroupType.Radio){
							break;
						}
					}
				}
				return selectedButtons;
			}
		}

		public List<AbstractExtendedButton> Buttons {
			get{ return buttons; }
			set{ buttons = value; }
		}

		public GroupType ButtonGroupType {
			get{ return groupType; }
		}

		public ButtonGroup(GroupType type = GroupType.Radio){
			groupType = type;
			buttons = new List<AbstractExtendedButton>();
		}
      
		/// <summary>
		/// Matches on the GameObject name; the first match wins, and no match is logged and gives
		/// null, which selectButton ignores.
		/// </summary>
		private AbstractExtendedButton findByName(string btnname){
			foreach (AbstractExtendedButton currentButton in buttons) {
				if(currentButton.name.Equals(btnname)){
					return currentButton;
				}
			}
			UnityLogger.Instance.error("no button with name "+btnname+" in this button group");
			return null;
		}

		public bool isRadio(){
			if(groupType == GroupType.Radio){
				return true;
			}
			return false;
		}

		public bool isRadioOrNone(){
			if(groupType == GroupType.RadioOrNone){
				return true;
			}
			return false;
		}

		public void addButton(AbstractExtendedButton btn){
			buttons.Add(btn);
		}

		public void removeButton(AbstractExtendedButton btn){
			buttons.Remove(btn);
		}

		public void selectButton(string btnname) {
			selectButton(findByName(btnname));
		}

		public void selectButton(int index) {
			// An index outside the list throws ArgumentOutOfRangeException.
			selectButton(buttons[index]);
		}

		public void selectButton(AbstractExtendedButton b) {
			if(b == null){
				return;
			}
			// With DeselectOn2ndClick a repeated selection toggles the button off, and the others
			// are still cleared afterwards. setSelected does nothing on a button whose
			// IsSelectable is false.
			if(b.DeselectOn2ndClick){
				b.setSelected(!b.IsSelected);
			}else{
				b.setSelected(true);
			}
			if((groupType == GroupType.Radio) || (groupType == GroupType.RadioOrNone)){
				deselectOtherButtons(b);
			}
		}
	
		public void deselectAll(bool force = false){
			// A Radio group is only cleared when force is true.
			if((groupType == GroupType.Radio) && !force){
				return;
			}
			foreach (AbstractExtendedButton currentButton in buttons){
				currentButton.setSelected(false);
			}
		}
	
		public void deselectOtherButtons(AbstractExtendedButton triggerBtn){
			foreach (AbstractExtendedButton currentButton in buttons) {
				if(currentButton != triggerBtn){
					currentButton.setSelected(false);
				}
			}
		}
	
		public void disposeAllButtons(){
			foreach (AbstractExtendedButton currentButton in buttons) {
				// Unity destroys the GameObjects at the end of the frame; the list is emptied at
				// once.
				Object.Destroy(currentButton.gameObject);
			}
			buttons.Clear();
		}

	}

}
