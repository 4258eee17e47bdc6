/*
 * Picks random names and aliases from a text resource whose lines each hold semicolon-separated
 * fields: a name in field 0, another in field 1 and an alias in field 2. Load must run before any
 * pick, because every picker indexes the split lines.
 */
using UnityEngine;

public class NameDatabase {
	private string[] data;

	public NameDatabase() {
	}
	
	public void Load(string fileName) {
		TextAsset res = Resources.Load<TextAsset>(fileName);
		string tmp = res.text;
		data = tmp.Split ('\n'); 
	}
	
	public void GetRandomName(out string name, out string alias) {
		name = RandomChoiceNameSurname();
		alias = RandomChoiceAlias();
	}
	
	private string RandomChoiceName() {
		// The integer Random.Range excludes its upper bound, so the last line is never picked;
		// with 10 lines, i falls in 0 to 8.
		int i = Random.Range (0, data.Length - 1);
		float proba = Random.value;
		string[] dataNameSur = data[i].Split (';');
		
		if (proba < 0.6f) { // More chance to have a 'classic' name
			return dataNameSur[0];
		}
		
		return dataNameSur [1];
	}
	
	private string RandomChoiceNameSurname() {
		string name = null;
		do { 
			int i1 = Random.Range (0, data.Length - 1);
			int i2 = Random.Range (0, data.Length - 1);
			// Redraws until the two lines differ, which needs at least three lines to end, since
			// two lines allow only index 0.
			while (i2 == i1) {
				i2 = Random.Range (0, data.Length - 1);
			}
			string name1 = null;
			string name2 = null;
			string[] dataNameSur1 = data[i1].Split (';');
			string[] dataNameSur2 = data[i2].Split (';');
			
			if (Random.value < 0.6f) { // More chance to have a 'classic' name
				name1 = dataNameSur1[0];
			} else {
				name1 = dataNameSur1[1];
			}
			
			if (Random.value < 0.6f) { // More chance to have a 'classic' name
				name2 = dataNameSur2[0];
			} else {
				name2 = dataNameSur2[1];
			}

			name = name1 + " " + name2;
		} while(name.Length > 18);
		
		return name;
	}
	
	private string RandomChoiceAlias() {
		int i = Random.Range (0, data.Length - 1);
		string[] dataNameSur = data[i].Split (';');
					
		return dataNameSur[2];
	}
}
