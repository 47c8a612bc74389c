/*
 * Base behaviour for the UI buttons: it tracks pointer enter, exit, down and up, shrinks
 * registered child RectTransforms while pressed and restores them on release, and invokes the
 * interaction event when a press is released over the button. Each Update recolours the Image on
 * the same GameObject from the interactable and selected flags; ExecuteInEditMode makes that run
 * in the editor too. Subclasses must call base.Awake before addToDefaultMouseDownScale, since the
 * scaling lists are created there.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Dradato.Unity.UI.Buttons {
	[ExecuteInEditMode]
	public abstract class AbstractExtendedButton : UIBehaviour, IPointerExitHandler, IPointerEnterHandler, IPointerUpHandler, IPointerDownHandler {
	
		[Header("Button Background:")]
		[SerializeField]
		protected Sprite sourceImage;
		[SerializeField]
		protected bool deselectOn2ndClick;
		[SerializeField]
		protected Color normalColor = Color.white;
		[SerializeField]
		protected Color selectedColor = Color.grey;
		[SerializeField]
		protected Color disabledColor = Color.grey;

		[Header("Default Behaviour:")]
		[Range( 0f, 1f )]
		[SerializeField]
		protected float scaleOnMouseDown = .9f;
	
		[Header("Default State:")]
		[SerializeField]
		protected bool isSelected;
		[SerializeField]
		protected bool isSelectable = true;

		[SerializeField]
		protected UnityEvent interaction;

		[Header("Interaction")]
		[SerializeField]
		protected bool isInteractable = true;

		protected bool isMouseOver;
		protected bool isMouseDown;

		/// <summary>
		/// Parallel lists: preservedScales[i] holds the scale to restore on
		/// transformsForScaling[i], so both are only added to together.
		/// </summary>
		protected List<RectTransform> transformsForScaling;
		protected List<Vector3> preservedScales;
		protected UnityEngine.UI.Image baseImage;

		public Color NormalColor {
			get{return normalColor;}
			set{normalColor = value; updateBaseColors();}
		}

		public Color SelectedColor {
			get{return selectedColor;}
			set{selectedColor = value; updateBaseColors();}
		}

		public Color DisabledColor {
			get{return disabledColor;}
			set{disabledColor = value; updateBaseColors();}
		}
	
		public UnityEvent Interaction {
			get{ return interaction; }
			set{ interaction = value; }
		}
	
		public bool IsSelected {
			get{ return isSelected; }
			set{ isSelected = value; }
		}

		public bool IsSelectable {
			get{ return isSelectable; }
			set{ isSelectable = value; }
		}

		public bool DeselectOn2ndClick {
			get{ return deselectOn2ndClick; }
			set{ deselectOn2ndClick = value; }
		}
	
		public bool IsInteractable {
			get{ return isInteractable; }
			set{ isInteractable = value; }
		}

		/// <summary>
		/// baseImage stays null when the GameObject has no Image, and updateBaseColors then does
		/// nothing.
		/// </summary>
		protected override void Awake() {
			transformsForScaling = new List<RectTransform>();
			preservedScales = new List<Vector3>();
			baseImage = GetComponent<UnityEngine.UI.Image>();
		}
	
		protected virtual void Update(){
			updateBaseColors();
		}
	
		public void OnPointerEnter(PointerEventData eventData){
			if(!isInteractable){
				return;
			}
			isMouseOver = true;
		}
		
		/// <summary>
		/// Not gated by isInteractable, so leaving the button always clears the hover flag.
		/// </summary>
		public void OnPointerExit(PointerEventData eventData){
			isMouseOver = false;
		}
		
		public virtual void OnPointerUp(PointerEventData eventData){
			if(!isInteractable){
				return;
			}
			// handleMouseUp runs before the flags are cleared because it reads isMouseOver to
			// decide whether the release fires the interaction; releasing after the pointer left
			// does not.
			handleMouseUp();
			isMouseOver = false;
			isMouseDown = false;
		}
		
		public void OnPointerDown(PointerEventData eventData){
			if(!isInteractable){
				return;
			}
			handleMouseDown();
			isMouseOver = true;
			isMouseDown = true;
		}

		/// <summary>
		/// Disabled takes priority over selected, and selected over normal.
		/// </summary>
		protected virtual void updateBaseColors(){
			if(baseImage != null){
				if(!isInteractable){
					baseImage.color = disabledColor;
				}else if(isSelected){
					baseImage.color = selectedColor;
				}else{
					baseImage.color = normalColor;
				}
			}
		}

		/// <summary>
		/// Sets an absolute scale rather than multiplying: with scaleOnMouseDown 0.9 every
		/// registered transform becomes (0.9, 0.9, 1) whatever its earlier size, which is kept for
		/// handleMouseUp.
		/// </summary>
		protected virtual void handleMouseDown(){
			for(int i=0;i<transformsForScaling.Count;i++){
				preservedScales[i] = transformsForScaling[i].localScale;
				transformsForScaling[i].localScale = new Vector3(scaleOnMouseDown, scaleOnMouseDown, 1f);
			}
		}

		protected virtual void handleMouseUp(){
			for(int i=0;i<transformsForScaling.Count;i++){
				transformsForScaling[i].localScale = preservedScales[i];
			}
			if(interaction != null && isMouseOver){
				interaction.Invoke();
			}
		}

		/// <summary>
		/// Ignored while isSelectable is false; the IsSelected setter skips both this check and the
		/// immediate recolour.
		/// </summary>
		public virtual void setSelected(bool value){
			if(!isSelectable){
				return;
			}
			isSelected = value;
			updateBaseColors();
		}

		protected void addToDefaultMouseDownScale(RectTransform rect){
			transformsForScaling.Add(rect);
			preservedScales.Add(rect.localScale);
		}

		/// <summary>
		/// GetComponentInParent also finds a CanvasGroup on this GameObject itself.
		/// </summary>
		protected override void OnCanvasGroupChanged(){
			isInteractable = GetComponentInParent<CanvasGroup>().interactable;
		}

	}
}
