/*
 * Helpers that test, parse, convert and count the enum members of T by name or number. Enum.Parse
 * throws on unknown names, so ContainsKey can be used to check first.
 */
using System;

public static class TypeData
{
	public enum StatusType
	{
		HP,
		ATK,
		DEF,
		SPD
	}

	public static bool ContainsKey<T>(string targetKey)
	{
		Array values = Enum.GetValues(typeof(T));
		foreach (T t in values)
		{
			if (t.ToString() == targetKey)
			{
				return true;
			}
		}
		return false;
	}

	public static T KeyToType<T>(string targetKey)
	{
		return (T)Enum.Parse(typeof(T), targetKey);
	}

	public static T NoToType<T>(int targetNo)
	{
		return (T)Enum.ToObject(typeof(T), targetNo);
	}

	public static int GetTypeNum<T>()
	{
		return Enum.GetValues(typeof(T)).Length;
	}
}
