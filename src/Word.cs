/*
 * Serializable holder for a single string array field named lang.
 */
using LitJson;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class Word {
	public string[] lang;
}
