/*
 * Loads the UI definition XML from a fixed system path and keeps what it reads as one shared
 * object: fonts grouped by label, texts keyed by id, and scene definitions. Parsing runs either in
 * one pass through parseNodes or step by step through loadAndParseDocAsync, which validates and
 * loads the document first. Both read the doc node first, then fonts, texts and scenes. Lookups
 * afterwards only search these in-memory collections, so they return nothing useful until one of
 * the parse paths has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenmeTra;
using ZenmeTra.Logging;
using ZenmeTra.XML;
using System.Xml;

namespace Dradato.Unity.Model.UI {
	/// <summary>
	/// Loads and parses a xml data file describing World ui's: parent node of a scene that wraps ui widgets.
	/// Holds a list of loaded UIWorldScenes
	/// </summary>
    public class XMLUnityUI : AbstractUnityXMLParser {
        /// <summary>
        /// Default System UI xml definition file, UIWorld definition
        /// </summary>
        public static string SYSTEM_FILE_PATH = PathDefinitions.pathSystem() + "ui.xml";

		/// <summary>
		/// Xml document node for extra data in ui module definition xml. Optional. Ex. default font path lookup string.
		/// </summary>
		public const string DOC_NODE = "docUI";

        /// <summary>
        /// should be accessed during the base class constructor through virtual parse functions
        /// </summary>
        protected static XMLUnityUI instance;

        /// <summary>
        /// key: fontLabel as from UIText fontlabel
        /// </summary>
        protected Dictionary<string, List<UIFont>> uifonts;
        /// <summary>
        /// Keyed by UIText Id; when several text nodes share an id only the first one parsed is
        /// kept.
        /// </summary>
        protected Dictionary<string, UIText> uitexts;
        /// <summary>
        /// Held in the order the scene nodes appear in the file, which decides which scene getScene
        /// returns first.
        /// </summary>
        protected List<UIWorldScene> scenes;

        /// <summary>
        /// Optional path used to look for fonts if UIWorld fonts lack path field
        /// </summary>
        protected static string fontLookupPath = null;

        /// <summary>
        /// Creates the instance on first access and hands back that same object on every later
        /// call; the constructor is protected, so outside code reaches the parser through this
        /// property.
        /// </summary>
        public static XMLUnityUI Instance {
            get {
                if (instance == null) {
                    instance = new XMLUnityUI();
                }
                return instance;
            }
        }

        /// <summary>
        /// Builds a new array on each call, so callers cannot add or remove entries in the internal
        /// list, though the scene objects themselves are shared.
        /// </summary>
        public UIWorldScene[] Scenes {
            get {
                return this.scenes.ToArray();
            }
        }

        /// <summary>
        /// Stays null until parseUIDoc finds a fontLookupPath attribute, and being static it keeps
        /// its value for all instances.
        /// </summary>
        public static string AlternateFontLookupPath {
            get {
                return XMLUnityUI.fontLookupPath;
            }
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so a caller's changes show up in later
        /// text lookups.
        /// </summary>
        public Dictionary<string, UIText> UiTexts {
            get {
                return uitexts;
            }
        }

        /// <summary>
        /// The base class receives the system path; all three collections start empty and are
        /// filled only by the parse methods.
        /// </summary>
        protected XMLUnityUI() : base(SYSTEM_FILE_PATH){
            this.uifonts = new Dictionary<string, List<UIFont>>();
            this.uitexts = new Dictionary<string, UIText>();
            this.scenes = new List<UIWorldScene>();
        }

        /// <summary>
        /// Unlike Instance, this reports whether the instance exists without creating it.
        /// </summary>
        public static bool hasInstantiated() {
            if (instance != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Placehold that would have a semi generic parsenodes doc structure checking
        /// We really want to retrieve a common node such as for a lookup path while parsing
        /// per class ui nodes.
        /// Typically .xml will be Dradato/System/ui.xml
        /// </summary>
        public override void parseNodes() {
            // The doc node is read first so AlternateFontLookupPath is set before any font, text
            // or scene is built.
            this.parseUIDoc();
            this.parseUIFont();
            this.parseUIText();
            this.parseUIWorld();
        }
        
        /// <summary>
        /// The parse steps return bool, so yielding them only hands back a value, and the coroutine
        /// does one step per iteration in a fixed order.
        /// </summary>
        public override IEnumerator loadAndParseDocAsync() {
            yield return validateDoc();
            yield return loadDoc();
            yield return parseUIDoc();
            yield return parseUIFont();
            yield return parseUIText();
            yield return parseUIWorld();
       }

        public virtual bool parseUIDoc() {
            // The path is absolute from the document root; if the node or attribute is missing,
            // any earlier lookup path is left unchanged, and the method always returns true.
            XmlNode uinode = rootNode.SelectSingleNode("/" + AbstractXMLParser.ROOT_NODE + "/" + DOC_NODE);
            if (uinode != null && uinode.Attributes["fontLookupPath"] != null) {
                XMLUnityUI.fontLookupPath = uinode.Attributes["fontLookupPath"].Value;
            }
            return true;
        }

        private bool parseUIWorld() {
            // Only the first UIWorld node is read, and every child becomes a candidate scene;
            // children for which newInstance returns null are skipped, and the list is not cleared
            // first, so each parse adds to it.
            XmlNode node = rootNode.SelectSingleNode("/" + AbstractXMLParser.ROOT_NODE + "/" + DOC_NODE + "/UIWorld");

            if (node != null) {
                for (int x = 0; x < node.ChildNodes.Count; x++) {
                    UIWorldScene scene = UIWorldScene.newInstance(node.ChildNodes[x]);
                    if (scene != null) {
                        this.scenes.Add(scene);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads from the root for all UIFonts and parses/adds parsed UIFonts data independently.
        /// </summary>
        protected bool parseUIFont() {

            // Fonts sharing a LabelID go into one list in document order. For example, two UIFont
            // nodes labelled title, one for en and one for fr, give uifonts["title"] = [enFont,
            // frFont].
            foreach (XmlNode node in rootNode.SelectNodes("/" + AbstractXMLParser.ROOT_NODE + "/" + DOC_NODE + "/UIFont")) {
                UIFont uifont = new UIFont(node);
                List<UIFont> fonts;
                if (!uifonts.ContainsKey(uifont.LabelID)) {
                    fonts = new List<UIFont>();
                    uifonts.Add(uifont.LabelID, fonts);
                }else {
                    //an extra UIFont generation locale
                    uifonts.TryGetValue(uifont.LabelID, out fonts);
                }
                fonts.Add(uifont);
            }

            return true;
        }

        protected bool parseUIText() {

            // Duplicate ids are dropped silently, so the first node in the file wins.
            foreach (XmlNode node in rootNode.SelectNodes("/" + AbstractXMLParser.ROOT_NODE + "/" + DOC_NODE + "/UIText")) {
                UIText uitext = new UIText(node);
                if (!uitexts.ContainsKey(uitext.Id)) {
                    uitexts.Add(uitext.Id, uitext);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the first xml matching the type or the type and subtype scenes loaded from ui.xml
        /// </summary>
        /// <param name="type">The EnumSceneType type of scene. Required</param>
        /// <param name="subtype">Optional. Matched against a string in the sceneSubtype xml attribute field.</param>
        /// <returns>uiworldscene</returns>
        public UIWorldScene getScene(UIWorldScene.SceneType type, string subtype = null) {

            // With subtype null, the first scene of the type is returned whatever its subtype.
            // Otherwise both type and subtype must match, using case-sensitive string Equals. It
            // returns null when nothing matches.
            foreach (UIWorldScene scene in this.scenes) {
                if (scene.Type == type) {
                    if (subtype == null) {
                        return scene;
                        //there may be more (variations) than mandatory
                    } else if (subtype.Equals(scene.SubType)) {
                        return scene;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first UIFont for the label id matching the localeCode
        /// </summary>
        /// <param name="labelid"></param>
        /// <param name="localecode"></param>
        /// <returns></returns>
        public UIFont getFont(string labelid, string localecode) {
            List<UIFont> fonts;
            // An unknown label is logged and gives null rather than throwing.
            if (!this.uifonts.ContainsKey(labelid)) {
                ApplicationLogger.Instance.error("No UIFont with id:" + labelid + " !");
                return null;
            }
            //grab the first language match UIFont for id and locale
            uifonts.TryGetValue(labelid, out fonts);
            foreach (UIFont font in fonts) {
                // Array.IndexOf needs an exact match, so en does not match en-US. The first font
                // in file order listing the locale is returned.
                if (Array.IndexOf(font.Languages, localecode) > -1) {
                    return font;
                }
            }
            // The label exists, but none of its fonts lists this locale.
            ApplicationLogger.Instance.error("No UIFont for locale:" + localecode + " id:" + labelid + " !");
            return null;
        }

        public UIText getUITextForLabel(string labelid) {
            // A null labelid makes the dictionary throw instead of returning null.
            if( uitexts.ContainsKey(labelid) ) {
                return uitexts[labelid];
            }
            return null;
        }

        public string getLocalizedTextForLabel(string labelid, string localecode) {
            UIText text = getUITextForLabel(labelid);
            if (text == null) {
                return null;
            }
            // An unknown label already returned null above; which text comes back for the locale
            // is decided by UIText.
            return text.getLocalizedText(localecode);
        }
    }
}
