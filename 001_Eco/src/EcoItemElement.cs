/*
 * Holds one pump's display content and three CSV-backed data tables, whose paths are built from
 * the id at construction, and loads the pump's picture from streaming assets into a sprite through
 * a coroutine. The calculation code reads the general-info, speed-dependent and comparison-pump
 * tables through the read-only properties. The sprite exists only after loadImg has run.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Collections;
using System;

public class EcoItemElement {
	string id;  
	int displayPanelIndex;  
	bool isStartItem;  

	EcoLabel link;  
	EcoLabel subtitle;  
	EcoLabel info;  
	EcoLabel emailInfo;  
	Dictionary<string, EcoLabel> techData; 
	Dictionary<string, EcoLabel> materials; 

	Sprite img;  
	EcoItemElementCalcInfo generalInfoTBL;
	EcoItemElementCalcInfo powerAttributesTBL;
	EcoItemElementCalcInfo comparePumpsTBL;
  
	public string Id {
		get { return id; }
	}
	public int DisplayPanelIndex {
		get { return displayPanelIndex; }
	}

	public bool IsStartItem {
		get { return isStartItem; }
	}

	public EcoLabel Link {
		get { return link; }
	}

	public EcoLabel Subtitle {
		get { return subtitle; }
	}

	public EcoLabel Info {
		get { return info; }
	}

	public EcoLabel EmailInfo {
		get { return emailInfo; }
	}

  
	public Sprite Img {
		get { return img; }
	}
	public Dictionary<string, EcoLabel> TechData {
		get { return techData; }
	}
 

	public Dictionary<string, EcoLabel> Materials {
		get { return materials; }
	}

	public EcoItemElementCalcInfo GeneralInfoTBL {
		get { return generalInfoTBL; }
	}
	public EcoItemElementCalcInfo PowerAttributesTBL {
		get { return powerAttributesTBL; }
	}
	public EcoItemElementCalcInfo ComparePumpsTBL {
		get { return comparePumpsTBL; }
	}


	public EcoItemElement (string _id, int _displayPanelIndex, bool _isStartItem, EcoLabel _link, EcoLabel _subtitle, EcoLabel _info, EcoLabel _emailInfo, Dictionary<string, EcoLabel> _techData, Dictionary<string, EcoLabel> _materials)
	{
		id = _id;
		displayPanelIndex = _displayPanelIndex;
		isStartItem = _isStartItem;
		link = _link;
		subtitle = _subtitle;
		info = _info;
		emailInfo = _emailInfo;
		techData = _techData;
		materials = _materials;
    
		// Spaces in the id become underscores in every file name, so an id of "A B" reads
		// ".../csv/A_B_allgemeine_infos.csv". The three files share this prefix and differ only in
		// their suffix.
		generalInfoTBL = new EcoItemElementCalcInfo (Application.streamingAssetsPath + "/csv/" + id.Replace (" ", "_") + "_allgemeine_infos.csv");
		powerAttributesTBL = new EcoItemElementCalcInfo (Application.streamingAssetsPath + "/csv/" + id.Replace (" ", "_") + "_drehzahlabhaengige_leistungsmerkmale.csv");
		comparePumpsTBL = new EcoItemElementCalcInfo (Application.streamingAssetsPath + "/csv/" + id.Replace (" ", "_") + "_vergleichspumpen.csv");
     
	}
  
	/// <summary>
	/// This is a coroutine that yields once before reading. It decodes the JPEG using the same
	/// underscore naming as the CSV paths. When the file is absent, the sprite is still built from
	/// the unloaded texture.
	/// </summary>
	public IEnumerator loadImg()
	{
		Texture2D tex = new Texture2D(2362, 1474, TextureFormat.RGB24, false);
		string path = Application.streamingAssetsPath + "/Img/Pumps/" + id.Replace (" ", "_") + ".jpg";

		yield return File.Exists (path);
		if (File.Exists (path)) {
			byte[] c = File.ReadAllBytes (path);
			tex.LoadImage (c);
		}

		if (tex == null) {
			Debug.LogError (id + " texture NULL!!");
		} else {
			// Pivot Vector2.zero puts the sprite origin at its bottom-left corner. The rect spans
			// whatever size LoadImage gave the texture.
			img = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), Vector2.zero);
			img.texture.filterMode = FilterMode.Bilinear;
		}
    
	}
}
