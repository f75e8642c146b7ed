/*
 * Wraps Newtonsoft.Json conversion so that any exception is swallowed and a fallback value is
 * returned instead.
 */
using Newtonsoft.Json;

public static class JsonHelper
{
	/// <summary>
	/// 从Json字符串初始化数据
	/// </summary>
	/// <param name="json"></param>
	public static T JsonToObject<T>(string json)
	{
		try
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
		catch (System.Exception)
		{
		}
		// A failed parse returns default(T), so null for reference types.
		return default(T);
	}

	public static string ObjectToJson(object o)
	{
		try
		{
			return JsonConvert.SerializeObject(o);
		}
		catch (System.Exception)
		{
		}
		// A failed serialization returns an empty string.
		return string.Empty;
	}
}
