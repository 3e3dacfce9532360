/*
 * Singleton wrapper over Unity PlayerPrefs, exposed to Lua through XLua. Each getter falls back to
 * zero or an empty string when the key is absent.
 */
using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class LocalStorage : Singleton<LocalStorage> {

	public void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}
	
	public void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	public int GetInt(string key)
	{
		return PlayerPrefs.GetInt(key, 0);
	}

	public string GetString(string key)
	{
		return PlayerPrefs.GetString(key, "");
	}
	
	public float GetFloat(string key)
	{
		return PlayerPrefs.GetFloat(key, 0);
	}
}
