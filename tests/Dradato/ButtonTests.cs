/*
 * Exercises the extended buttons, ButtonGroup and the button handlers inside the test engine. Each
 * test gets a reset engine and a fresh canvas from the constructor. The Button helper hangs each
 * button under that canvas with its Image and the named child component its class needs, and Press
 * sends pointer down then up. The tests drive pointer events, selection and field changes, and run
 * frames where the components need them. They then check scale, colours, the Interaction event,
 * group selection and the language that reaches each ILocalable.
 */
using System;
using System.Reflection;
using Dradato.Unity;
using Dradato.Unity.Components;
using Dradato.Unity.UI.Buttons;
using Dradato.Unity.UI.Buttons.Handler;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZenmeTra.Logging;

namespace Tests.Dradato
{
    public class ButtonTests
    {
        /// <summary>
        /// Parent of every button the helper builds; the first test adds a CanvasGroup to it to
        /// make all of them non-interactable at once.
        /// </summary>
        readonly GameObject canvas;

        /// <summary>
        /// xUnit makes a new instance per test, so each test runs after an engine reset with its
        /// own canvas.
        /// </summary>
        public ButtonTests()
        {
            Engine.Reset();
            canvas = new GameObject("Canvas");
        }

        // A button as a scene holds it: its Image, the child that its class looks for, then the button.
        T Button<T, TChild>(string name, string child = "Label") where T : AbstractExtendedButton where TChild : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(canvas.transform);
            go.AddComponent<Image>();
            GameObject inner = new GameObject(child);
            inner.transform.SetParent(go.transform);
            // The child's name defaults to Label and the pictogram buttons pass Pictogram instead;
            // the component type varies by button class (Text, Image or TextMeshProUGUI).
            inner.AddComponent<TChild>();
            // The button is added last, so its Image and child already exist when it is attached.
            return go.AddComponent<T>();
        }

        /// <summary>
        /// A fresh event per call, so no state carries from one pointer call to the next.
        /// </summary>
        static PointerEventData Pointer() { return new PointerEventData(EventSystem.current); }

        /// <summary>
        /// Down followed by up with no exit in between, which the first test shows is a completed
        /// press that raises Interaction.
        /// </summary>
        static void Press(AbstractExtendedButton button)
        {
            button.OnPointerDown(Pointer());
            button.OnPointerUp(Pointer());
        }

        /// <summary>
        /// Keeps the last locale code it was sent, so the handler test can see that every
        /// ILocalable in the scene got the language.
        /// </summary>
        public class Localable : MonoBehaviour, ILocalable
        {
            public string locale;
            public void changeLanguage(string localecode) { locale = localecode; }
        }

        [Fact]
        public void ButtonsScaleOnPressRaiseInteractionOnReleaseAndFollowTheirFields()
        {
            LabeledButton labeled = Button<LabeledButton, Text>("Labeled");
            PictogramButton pictogram = Button<PictogramButton, Image>("Pictogram", "Pictogram");
            PictogramSymbolButton symbol = Button<PictogramSymbolButton, Text>("Symbol", "Pictogram");
            TextMeshProLabeledButton tmp = Button<TextMeshProLabeledButton, TextMeshProUGUI>("Tmp");
            int raised = 0;
            labeled.Interaction.AddListener(() => raised++);
            Transform label = labeled.transform.Find("Label");

            // Pressing shrinks the label to 0.9 on x and y while z stays 1; releasing restores it
            // to one and raises Interaction once.
            labeled.OnPointerDown(Pointer());
            Assert.Equal(new Vector3(0.9f, 0.9f, 1f), label.localScale);
            labeled.OnPointerUp(Pointer());
            Assert.Equal(Vector3.one, label.localScale);
            Assert.Equal(1, raised);
            // Down, exit, up: leaving the button before release restores the scale but does not
            // raise Interaction, so raised stays 1.
            labeled.OnPointerDown(Pointer());
            labeled.OnPointerExit(Pointer());
            labeled.OnPointerUp(Pointer());
            Assert.Equal((Vector3.one, 1), (label.localScale, raised));

            Font font = new Font();
            Sprite sprite = Sprite.Create(new Texture2D(4, 4, TextureFormat.RGB24, false), new Rect(0, 0, 4, 4), Vector2.zero);
            (labeled.labelText, labeled.labelSize, labeled.labelColor, labeled.labelFont) = ("Go", 20, Color.red, font);
            (pictogram.pictogramImage, pictogram.pictogramColor) = (sprite, Color.green);
            (symbol.symbol, symbol.symbolSize, symbol.SymbolSelectedColor) = ("+", 30, Color.yellow);
            (tmp.labelText, tmp.labelSize, tmp.labelSelectedColor) = ("Tmp", 12, Color.red);
            labeled.SelectedColor = Color.green;
            labeled.setSelected(true);
            symbol.setSelected(true);
            tmp.setSelected(true);
            // One frame runs before the checks, which expect the fields set above to appear on the
            // child components and on the Image by then.
            Engine.RunFrames(1);

            Text labelText = label.GetComponent<Text>();
            Assert.Equal(("Go", 20, Color.red, font), (labelText.text, labelText.fontSize, labelText.color, labelText.font));
            // The selected LabeledButton tints its own Image with SelectedColor, while the
            // pictogram button, never selected, keeps white.
            Assert.Equal(Color.green, labeled.GetComponent<Image>().color);
            Assert.Equal(Color.white, pictogram.GetComponent<Image>().color);
            Assert.Equal((sprite, Color.green), (pictogram.ComponentPictogram.sprite, pictogram.ComponentPictogram.color));
            Assert.Equal(("+", 30, Color.yellow), (symbol.ComponentSymbol.text, symbol.ComponentSymbol.fontSize, symbol.ComponentSymbol.color));
            Assert.Equal(("Tmp", 12f, Color.red), (tmp.ComponentLabel.text, tmp.ComponentLabel.fontSize, tmp.ComponentLabel.color));
            // Deselecting takes effect at once: no frame runs before the symbol colour is checked
            // as white.
            symbol.setSelected(false);
            Assert.Equal(Color.white, symbol.ComponentSymbol.color);

            // With the canvas non-interactable, a press does not scale the label and its release
            // does not raise Interaction, so raised stays 1.
            canvas.AddComponent<CanvasGroup>().interactable = false;
            labeled.OnPointerDown(Pointer());
            Assert.Equal(Vector3.one, label.localScale);
            labeled.OnPointerUp(Pointer());
            Assert.Equal(1, raised);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void HitBoxZoneFollowsItsSize()
        {
            LabeledButton button = Button<LabeledButton, Text>("Button");
            // Parent size 200 by 50; with useParentWidth the hit box width 20 is added to the
            // parent width, while height 80 is used as is.
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 50);
            HitBoxController hitBox = button.gameObject.AddComponent<HitBoxController>();
            (hitBox.width, hitBox.height, hitBox.useParentWidth) = (20, 80, true);
            // OnValidate is non-public and is invoked through reflection, as the editor would
            // after a field edit.
            typeof(HitBoxController).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(hitBox, null);
            Engine.RunFrames(1);
            RectTransform zone = (RectTransform)button.transform.Find("ButtonHitBox");
            // Width 200 + 20 = 220 and height 80; the zone is a child named ButtonHitBox that
            // carries an EmptyGraphic.
            Assert.Equal(new Vector2(220, 80), zone.sizeDelta);
            Assert.NotNull(zone.GetComponent<HitBoxController.EmptyGraphic>());

            (hitBox.width, hitBox.useParentWidth, hitBox.useParentHeight) = (300, false, true);
            // This change skips OnValidate and one frame applies it: width 300 is now absolute and
            // height becomes 50 + 80 = 130.
            Engine.RunFrames(1);
            Assert.Equal(new Vector2(300, 130), zone.sizeDelta);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ButtonGroupSelectsByNameIndexAndButtonAsItsTypeAllows()
        {
            Workspace.Reset();
            LabeledButton a = Button<LabeledButton, Text>("A"), b = Button<LabeledButton, Text>("B"), c = Button<LabeledButton, Text>("C");
            // The parameterless constructor gives the group that behaves as a radio below: one
            // selection, which deselectAll() keeps unless forced.
            ButtonGroup radio = new ButtonGroup(), radioOrNone = new ButtonGroup(ButtonGroup.GroupType.RadioOrNone);
            ButtonGroup checkbox = new ButtonGroup(ButtonGroup.GroupType.Checkbox);
            foreach (ButtonGroup group in new[] { radio, radioOrNone, checkbox })
            {
                // The same three buttons join all three groups, so each group's rules are checked
                // on the same buttons.
                foreach (LabeledButton button in new[] { a, b, c }) group.addButton(button);
            }

            radio.selectButton("B");
            // A name that matches no button leaves the selection as it was.
            radio.selectButton("Missing");
            Assert.Equal(new[] { b }, radio.SelectedButtons);
            radio.selectButton(0);
            // Without an argument deselectAll leaves the radio group's selection in place; passing
            // true empties it.
            radio.deselectAll();
            Assert.Equal(new[] { a }, radio.SelectedButtons);
            radio.deselectAll(true);
            Assert.Empty(radio.SelectedButtons);

            // RadioOrNone: selecting b replaces c, and deselectAll empties the group without
            // needing true.
            radioOrNone.selectButton(c);
            radioOrNone.selectButton(b);
            Assert.Equal(new[] { b }, radioOrNone.SelectedButtons);
            radioOrNone.deselectAll();
            Assert.Empty(radioOrNone.SelectedButtons);

            // DeselectOn2ndClick makes a second select of c in the checkbox group take c out,
            // while a stays selected.
            c.DeselectOn2ndClick = true;
            checkbox.selectButton(a);
            checkbox.selectButton(c);
            Assert.Equal(new[] { a, c }, checkbox.SelectedButtons);
            checkbox.selectButton(c);
            Assert.Equal(new[] { a }, checkbox.SelectedButtons);
        }

        [Fact]
        public void HandlersSelectOnInteractionAndTheLanguageReachesEveryLocalable()
        {
            Workspace.Reset();
            new GameObject("App").AddComponent<ApplicationController>();
            Localable[] texts = { new GameObject("Title").AddComponent<Localable>(), new GameObject("Body").AddComponent<Localable>() };
            ButtonGroup languages = new ButtonGroup();
            LabeledButton de = Button<LabeledButton, Text>("de"), en = Button<LabeledButton, Text>("en");
            // Each LanguageHandler joins the shared languages group with its own locale code.
            de.gameObject.AddComponent<LanguageHandler>().setup(languages, "de_DE");
            en.gameObject.AddComponent<LanguageHandler>().setup(languages, "en_GB");

            // A press on a language button sends its code to every Localable and leaves only that
            // button selected in the group.
            Press(en);
            Assert.All(texts, t => Assert.Equal("en_GB", t.locale));
            Press(de);
            Assert.All(texts, t => Assert.Equal("de_DE", t.locale));
            Assert.Equal(new[] { de }, languages.SelectedButtons);

            ButtonGroup radioOrNone = new ButtonGroup(ButtonGroup.GroupType.RadioOrNone), checkbox = new ButtonGroup(ButtonGroup.GroupType.Checkbox);
            LabeledButton x = Button<LabeledButton, Text>("x"), y = Button<LabeledButton, Text>("y"), z = Button<LabeledButton, Text>("z");
            // x and y share a RadioOrNone group, and z has a Checkbox group to itself.
            x.gameObject.AddComponent<DefaultButtonGroupHandler>().setup(radioOrNone);
            y.gameObject.AddComponent<DefaultButtonGroupHandler>().setup(radioOrNone);
            z.gameObject.AddComponent<DefaultButtonGroupHandler>().setup(checkbox);
            Press(x);
            Press(y);
            Assert.Equal(new[] { y }, radioOrNone.SelectedButtons);
            // A second press on y deselects it and leaves its RadioOrNone group empty, while the
            // press on z selects z in its own group.
            Press(y);
            Press(z);
            Assert.Empty(radioOrNone.SelectedButtons);
            Assert.Equal(new[] { z }, checkbox.SelectedButtons);

            // Unity finishes Destroy at the end of the frame, so one frame runs before the group
            // is expected to have dropped x.
            UnityEngine.Object.Destroy(x.gameObject);
            Engine.RunFrames(1);
            Assert.Equal(new[] { y }, radioOrNone.Buttons);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
