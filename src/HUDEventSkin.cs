/*
 * A ScriptableObject holding the critical-hit thresholds and a list of per-event feedback styles,
 * loaded from delimited text. Unity serializes only the list, so the lookup dictionary is rebuilt
 * after deserialization and after each Load. GetSkin finds a style by the enum member's name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HUDEventSkin : ScriptableObject, ISerializationCallbackReceiver
{
	/// <summary>
	/// GetSkin looks skins up by ToString() of these names, so each ev column in the data must
	/// match a member name exactly.
	/// </summary>
	public enum Events 
	{
		Dodge,
		SuperAttack,
		SuperDefense,
		CriticalHit,
		KO,
		KORecovery,
		RecoverHp,
		EndRoundRecoverHp,
		ItemHpRecovery,
		Damage,
		AttackMovement,
		DefenseMovement,
		Damage2,
		Miss,
		MissDefense
	}

	[Serializable]
	public class FeedbackSkin
	{
		public string ev;
		public string text;
		public Color32 color;
		public int fontSize;
		
		public float  xPos;
		public float startPos;
		public float  endPos;
		
		public float moveDelay;
		public float fadeDelay;
		public float moveTime;
		public float fadeTime;
		public bool off;

		public bool useSign;

		/// <summary>
		/// The column order differs from the field order: fontSize is column 2, color is column 3,
		/// and xPos comes after startPos and endPos, in column 6.
		/// </summary>
		public void FromCSV( SimpleImporter importer )
		{
			ev = importer.GetString(0);
			text = importer.GetString(1);
			fontSize = importer.GetInt( 2 );
			color = (Color32)CustomCodeUtils.Hex2ToColor( importer.GetString( 3 ), 0);
			startPos = importer.GetFloat( 4 );
			endPos = importer.GetFloat( 5 );
			xPos = importer.GetFloat( 6 );
			moveDelay = importer.GetFloat( 7 );
			fadeDelay = importer.GetFloat( 8 );
			moveTime = importer.GetFloat( 9 );
			fadeTime = importer.GetFloat( 10);
			
			useSign = importer.GetBool(11);
			off = importer.GetBool(12);
		}
	} 

	/// <summary>
	/// Not serialized by Unity. It is only valid after RebuildMap, and GetSkin throws
	/// KeyNotFoundException for an event with no row.
	/// </summary>
	private Dictionary<string, FeedbackSkin> skins;

	//Critical customization
	public int weakest = 10;
	public int weak = 30;
	public int strong = 70;
	public int strongest = 90;
	public float criticalMul = 1.2f;

	public List<FeedbackSkin> values = new List<FeedbackSkin>();

	public void OnAfterDeserialize()
	{ 
		RebuildMap();
	}
	
	public void OnBeforeSerialize() {}

	public FeedbackSkin GetSkin(HUDEventSkin.Events ev)
	{
		return skins[ev.ToString()];
	}
	
	public void Load(string data)
	{
		SimpleImporter importer = new SimpleImporter(data);

		// reset values array
		values.Clear();

		// The first row is passed over, then the next five rows supply column 1 for weakest, weak,
		// strong, strongest and criticalMul, in that fixed order. One more row is skipped, and
		// every row after that becomes a FeedbackSkin.
		importer.MoveNext();
		importer.MoveNext();
		weakest = importer.GetInt(1);
		importer.MoveNext();
		weak = importer.GetInt(1);
		importer.MoveNext();
		strong = importer.GetInt(1);
		importer.MoveNext();
		strongest = importer.GetInt(1);
		importer.MoveNext();
		criticalMul = importer.GetFloat(1);
		importer.MoveNext();

		while(importer.MoveNext())
		{
			FeedbackSkin fs = new FeedbackSkin();
			fs.FromCSV(importer);
			values.Add(fs);
		}

		RebuildMap();
	}

	private void RebuildMap()
	{
		skins = new Dictionary<string, FeedbackSkin>();
		foreach (FeedbackSkin skin in values)
			skins.Add(skin.ev, skin);
	}
}
