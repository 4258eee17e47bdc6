/*
 * Pools PopupText objects under this spawner and shows them with text at a position. The Spawn
 * overloads turn ints, floats or ranks into text and end in one of two position overloads, which
 * take an object from GetObject, set its text and play it. When a PopupText with
 * destroyOnCompleted off finishes, it calls OnCompleted, which deactivates it and puts it back in
 * the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupSpawner : MonoBehaviour {

	public GameObject popupPrefab;
	public int objectsToPreload;
	public float popupExtraVerticalSpace = 5.0f;

	private Queue<GameObject> objectPool;

	private void Start()
	{
		objectPool = new Queue<GameObject>(32);

		if (objectsToPreload > 0)
		{
			// Preloading first takes any existing children that carry PopupText, then instantiates
			// inactive prefab copies until the pool holds objectsToPreload; with more existing
			// children than that, none are created.
			foreach (Transform child in transform)
			{
				if (child.gameObject.GetComponent<PopupText>() != null)
				{
					objectPool.Enqueue(child.gameObject);
				}
			}

			for (int index = objectPool.Count; index < objectsToPreload; ++index)
			{
				GameObject go = NGUITools.AddChild (gameObject, popupPrefab);
				go.SetActive(false);
				objectPool.Enqueue(go);
			}
		}
	}

	public GameObject GetObject(bool activate = true)
	{
		if (objectPool.Count == 0)
		{
			// An empty pool creates a fresh child instead, which ignores the activate flag and
			// joins the pool only if it later returns through OnCompleted.
			GameObject go = NGUITools.AddChild (gameObject, popupPrefab);
			go.GetComponent<PopupText>().spawner = this;
			return go;
		}

		GameObject value = objectPool.Dequeue();
		value.SetActive(activate);
		value.GetComponent<PopupText>().spawner = this;

		return value;
	}

	public void OnCompleted(GameObject popupObject)
	{
		popupObject.SetActive(false);
		objectPool.Enqueue(popupObject);
	}
	
	public void Spawn(GameObject hitTarget2d, string text)
	{
		GameObject popupObject = GetObject();

		Vector3 popupPos = hitTarget2d.transform.localPosition;
		// Places the popup above the target by half the collider's height plus
		// popupExtraVerticalSpace, e.g. a target at y 100 with extents.y 20 and extra space 5
		// gives y 125.
		popupPos.y += hitTarget2d.GetComponent<Collider>().bounds.extents.y + popupExtraVerticalSpace;

		popupObject.transform.localPosition = popupPos;
		popupObject.GetComponent<PopupText>().spawner = this;
		popupObject.GetComponent<PopupText>().SetText(text);
		popupObject.GetComponent<PopupText>().Play();
	}

	public void Spawn(Vector3 pos, string text)
	{
		GameObject popupObject = GetObject();

		pos.y += popupExtraVerticalSpace;

		popupObject.transform.localPosition = pos;
		popupObject.GetComponent<PopupText>().spawner = this;
		popupObject.GetComponent<PopupText>().SetText(text);
		popupObject.GetComponent<PopupText>().Play();
	}

	public void Spawn(Vector3 pos, QTERank rank)
	{
        string textKey = null;
        if (Singleton<TextManager>.Instance == null)
        {
            return;
        }

        switch (rank)
        {
        case QTERank.Normal: textKey = "TXT_hud_normal_hit"; break;
        case QTERank.Good: textKey = "TXT_hud_good_hit"; break;
        case QTERank.Perfect: textKey = "TXT_hud_perfect_hit"; break;
        case QTERank.Bad: textKey = "TXT_hud_poor_hit"; break;
        // Any rank not listed leaves textKey null; without a TextManager instance nothing is
        // spawned at all.
        case QTERank.Null: textKey = "TXT_hud_tooslow_hit"; break;
        }
		
		string toSpawn = TextManager.GetText(textKey);

		Spawn(pos, toSpawn);
	}

	public void Spawn(Vector3 pos, QTERank rank, float value)
	{
        string textKey = null;
        if (Singleton<TextManager>.Instance == null)
        {
            return;
        }

        switch (rank)
        {
        case QTERank.Normal: textKey = "TXT_hud_normal_hit"; break;
        case QTERank.Good: textKey = "TXT_hud_good_hit"; break;
        case QTERank.Perfect: textKey = "TXT_hud_perfect_hit"; break;
        case QTERank.Bad: textKey = "TXT_hud_poor_hit"; break;
        case QTERank.Null: textKey = "TXT_hud_tooslow_hit"; break;
        }

        string toSpawn = TextManager.GetText(textKey);

        // The value is shown negated with two decimals, e.g. 0.25 shows as "text : -0.25".
        Spawn(pos, string.Format("{0} : {1:N2}", toSpawn, -value));
	}

	public void Spawn(GameObject hitTarget2d, int val)
	{
		Spawn(hitTarget2d, val.ToString());
	}

	public void Spawn(GameObject hitTarget2d, float val, int precision)
	{
		// precision must be 0 to 3; it gives that many decimals.
		string[] precisionFormats = { "0", "0.0", "0.00", "0.000" };
		// For example, 3.14159 with precision 2 prints 3.14; a precision outside the array's range
		// throws IndexOutOfRangeException.
		Spawn(hitTarget2d, val.ToString(precisionFormats[precision]));
	}

	public void Spawn(Vector3 pos, int val)
	{
		Spawn(pos, val.ToString());
	}

	public void Spawn(Vector3 pos, float val, int precision)
	{
		string[] precisionFormats = { "0", "0.0", "0.00", "0.000" };
		Spawn(pos, val.ToString(precisionFormats[precision]));
	}

	public void SpawnLocal(Vector3 worldPos, Vector3 offset, int delta)
	{
		// Converts the world position into this spawner's local space before adding offset, since
		// Spawn sets localPosition.
		Vector3 pos = transform.InverseTransformPoint(worldPos);
		pos += offset;
		Spawn(pos, UITools.FormatRelValue(delta));
	}

}
