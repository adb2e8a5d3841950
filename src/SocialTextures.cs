/*
 * Maps achievement ids to positions and returns the raw bytes or the Texture2D at that position in
 * two parallel arrays. Awake assigns indices 0 to 30 in call order. Entry i in atextures and
 * textures must match the i-th Add.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialTextures : MonoBehaviour {
	
	public TextAsset[] atextures;
	
	public Texture2D[] textures;
	
	private int pos;

	// Use this for initialization
	void Awake () {
		pos = 0;
		
		Add(Achievement.LONGSLIDER);
		Add(Achievement.SHORTCUT);
		Add(Achievement.FEATHER);
		Add(Achievement.POWER);
		Add(Achievement.DWARF);
		Add(Achievement.HUNGRY);
		Add(Achievement.PUNCH);
		Add(Achievement.EXIT);
		Add(Achievement.JUMPER);
		Add(Achievement.TOURIST);
		Add(Achievement.TRAVELLER);
		Add(Achievement.VOYAGER);
		Add(Achievement.GLOBETROTTER);
		Add(Achievement.TRAINEE);
		Add(Achievement.GIFTED);
		Add(Achievement.EXERCISED);
		Add(Achievement.PERFECT);
		Add(Achievement.RATKILLER);
		Add(Achievement.SPIDERKILLER);
		Add(Achievement.FOOD);
		Add(Achievement.DELIGHT);
		Add(Achievement.PEFORATED);
		Add(Achievement.POISON);
		Add(Achievement.ELECTRICITY);
		Add(Achievement.DOWNWARDS);
		Add(Achievement.CROSSER);
		Add(Achievement.ENEMY_1);
		Add(Achievement.MUNCHIES);
		Add(Achievement.STORMY);
		Add(Achievement.ENEMY_2);
		Add(Achievement.ENEMY_3);
		
	}
	
	/// <summary>
	/// Initialized before Awake runs, so the getters find an empty map rather than null if called
	/// early.
	/// </summary>
	private Dictionary<string, int> mapper = new Dictionary<string, int>();
	
	public byte[] GetTextureBinary(string s) {
		// Returns null for an unknown id, or when the array is shorter than the mapped index.
		if(mapper.ContainsKey(s)) {
			int index = mapper[s];
			
			if(index < atextures.Length) {
				return atextures[index].bytes;
			}
		}
		return null;
	}
	
	public Texture2D GetTexture(string s) {
		if(mapper.ContainsKey(s)) {
			int index = mapper[s];
			
			if(index < textures.Length) {
				return textures[index];
			}
		}
		return null;
	}
	
	private void Add(string s) {
		// Dictionary.Add throws on a duplicate id, so each achievement may be added only once.
		mapper.Add(s, pos);
		pos++;
	}
	
	
}
