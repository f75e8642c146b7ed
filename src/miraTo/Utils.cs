/*
 * Static helpers for swapping and copying values, copying meshes, setting layers on a hierarchy,
 * shuffling lists, converting Unix-epoch times, parsing and writing comma-separated values,
 * creating identifiers and splitting countdowns into units. The array writers and readers pair up:
 * ConvertToString(int[]) and ConvertToString(bool[]) produce text that ConvertToIntArray and
 * ConvertToBoolArray read back, with booleans written as "0" and "1". The four time converters
 * share the timeStampStartTime epoch field. CustomDeviceId stores the first identifier it gets
 * from SafeGUID in PlayerPrefs, so later calls return that same value.
 */
using UnityEngine;
using System.Collections;
using miraTo;
using System.Collections.Generic;
using System;

namespace miraTo
{
	public static class Utils
	{
		// swap objects
		public static void Swap<T>(ref T a, ref T b)
		{
			T temporary = a;
			a = b;
			b = temporary;
		}

		/// <summary>
		/// Copies element by element into a new array and returns null, not an empty array, when
		/// the source has no elements; a null source throws when Length is read.
		/// </summary>
		public static T[] CopyArray<T>(ref T[] source)
		{
			int length = source.Length;

			if (length == 0)
			{
				return null;
			}

			T[] copy = new T[length];
			for (int i = 0; i < length; i++)
			{
				copy[i] = source[i];
			}
			return copy;
		}

		/// <summary>
		/// A null target is replaced by a new Mesh, which the caller sees through the ref
		/// parameter. Clear runs first and vertices are set before triangles, so the new triangle
		/// indices are checked against the new vertex array, not the old one. Only vertices,
		/// triangles, uv and normals are copied.
		/// </summary>
		public static void CopyMesh(ref Mesh from, ref Mesh to)
		{
			if (from == null)
			{
				Debug.LogWarning("From Mesh is null!");
				return;
			}

			if (to == null)
			{
				to = new Mesh();
			}
			to.Clear();

			to.vertices = from.vertices;
			to.triangles = from.triangles;
			to.uv = from.uv;
			to.normals = from.normals;
		}

		/// <summary>
		/// Recurses depth-first through every child Transform, so each descendant gets the layer,
		/// not just the direct children.
		/// </summary>
		public static void SetLayerRecursively(this GameObject obj, int newLayer)
		{
			obj.layer = newLayer;
			foreach (Transform child in obj.transform)
			{
				SetLayerRecursively(child.gameObject, newLayer);
			}
		}

		// For Fisher-Yates shuffle
		public static void Shuffle<T>(this List<T> list)
		{
			int n = list.Count;
			while (n > 1)
			{
				n--;
				// Range with int bounds excludes the upper bound, so k falls in 0..n and an
				// element may stay in place; for three items, n=2 picks k from 0..2, then n=1
				// picks from 0..1.
				int k = UnityEngine.Random.Range(0, n + 1);
				T value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}


		static DateTime timeStampStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		// get t as elasped seconds since 01 / 01 / 1970 GMT
		public static long GetGMTInSeconds()
		{
			// The cast drops the fractional part, so 1.9 seconds past a whole second counts as 1.
			return (long)((DateTime.Now.ToUniversalTime() - timeStampStartTime).TotalSeconds);
		}

		// get t as elasped milliseconds since 01 / 01 / 1970 GMT
		public static long GetGMTInMilliseconds()
		{
			return (long)((DateTime.Now.ToUniversalTime() - timeStampStartTime).TotalMilliseconds);
		}

		public static long GetTimeStampInSeconds(DateTime dateTime)
		{
			// A DateTime of unspecified kind is treated as local time by ToUniversalTime before
			// the epoch is subtracted.
			return (long)((dateTime.ToUniversalTime() - timeStampStartTime).TotalSeconds);
		}

		public static DateTime GetDateTime(long timeStampInSeconds)
		{
			// Inverse of GetTimeStampInSeconds, except that the result is converted to local time.
			return timeStampStartTime.AddSeconds(timeStampInSeconds).ToLocalTime();
		}

		public static IEnumerator WaitForSecondsIgnoreTimeScale(float time)
		{
			// This holds the end time. realtimeSinceStartup ignores Time.timeScale, so the wait
			// finishes even while the game is paused at timeScale 0, ending at the first frame end
			// past the deadline.
			float start = Time.realtimeSinceStartup + time;
			while (Time.realtimeSinceStartup < start)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Expects "r,g,b,a", and fewer than four parts throws. With max255, "255,0,0,255" becomes
		/// (1, 0, 0, 1). Empty input gives (0,0,0,0).
		/// </summary>
		public static Color ParseColor(string color, bool max255 = false)
		{
			if (string.IsNullOrEmpty(color))
			{
				return new Color();
			}

			string[] comp = color.Split(new char[] { ',' });

			// Parsed with the invariant culture, so a decimal point reads the same on every device
			// locale.
			float r = float.Parse(comp[0], System.Globalization.CultureInfo.InvariantCulture);
			float g = float.Parse(comp[1], System.Globalization.CultureInfo.InvariantCulture);
			float b = float.Parse(comp[2], System.Globalization.CultureInfo.InvariantCulture);
			float a = float.Parse(comp[3], System.Globalization.CultureInfo.InvariantCulture);

			if (max255)
			{
				r /= 255f;
				g /= 255f;
				b /= 255f;
				a /= 255f;
			}

			return new Color(r, g, b, a);
		}

		public static Color32 ParseColor32(string color32)
		{
			if (string.IsNullOrEmpty(color32))
			{
				return new Color32();
			}

			string[] comp = color32.Split(new char[] { ',' });

			// Values outside 0..255 make byte.Parse throw an OverflowException.
			byte r = byte.Parse(comp[0]);
			byte g = byte.Parse(comp[1]);
			byte b = byte.Parse(comp[2]);
			byte a = byte.Parse(comp[3]);

			return new Color32(r, g, b, a);
		}

		public static Vector2 ParseVector2(string vector2)
		{
			if (string.IsNullOrEmpty(vector2))
			{
				return Vector2.zero;
			}

			string[] comp = vector2.Split(new char[] { ',' });

			float x = float.Parse(comp[0], System.Globalization.CultureInfo.InvariantCulture);
			float y = float.Parse(comp[1], System.Globalization.CultureInfo.InvariantCulture);

			return new Vector2(x, y);
		}

		public static string ConvertToString(int[] arr)
		{
			// For {3,0,7} this builds "3,0,7", and an empty array gives an empty string.
			string str = string.Empty;
			for (int i = 0; i < arr.Length; i++)
			{
				if (i > 0)
				{
					str += ",";
				}
				str += arr[i].ToString();
			}
			return str;
		}

		public static string ConvertToString(float[] arr)
		{
			string str = string.Empty;
			for (int i = 0; i < arr.Length; i++)
			{
				if (i > 0)
				{
					str += ",";
				}
				str += arr[i].ToString();
			}
			return str;
		}

		public static string ConvertToString(bool[] arr)
		{
			string str = string.Empty;
			for (int i = 0; i < arr.Length; i++)
			{
				if (i > 0)
				{
					str += ",";
				}

				// {true,false} becomes "1,0", the form ConvertToBoolArray reads.
				str += (arr[i] == false) ? ("0") : ("1");
			}
			return str;
		}

		public static int[] ConvertToIntArray(string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return null;
			}

			string[] splitted = str.Split(new char[] { ',' });
			if (splitted.Length == 0)
			{
				return null;
			}

			int[] array = new int[splitted.Length];
			for (int i = 0; i < splitted.Length; i++)
			{
				// An empty piece, as in "1,,2", makes int.Parse throw a FormatException.
				array[i] = int.Parse(splitted[i]);
			}
			return array;
		}

		public static float[] ConvertToFloatArray(string str)
		{
			string[] splitted = str.Split(new char[] { ',' });
			if (splitted.Length == 0)
			{
				return null;
			}

			float[] array = new float[splitted.Length];
			for (int i = 0; i < splitted.Length; i++)
			{
				array[i] = float.Parse(splitted[i]);
			}
			return array;
		}

		public static bool[] ConvertToBoolArray(string str)
		{
			string[] splitted = str.Split(new char[] { ',' });
			if (splitted.Length == 0)
			{
				return null;
			}

			bool[] array = new bool[splitted.Length];
			for (int i = 0; i < splitted.Length; i++)
			{
				// Only an exact "1" counts as true, so "1,0,true" gives true, false, false.
				array[i] = splitted[i] == "1";
			}
			return array;
		}

		public static string ConvertToString(bool value)
		{
			return value ? "On" : "Off";
		}

		public static string ConvertToShortString(bool value)
		{
			return value ? "1" : "0";
		}

		// Gets UTC timestamp as string.
		static string GetUTCTimeStamp()
		{
			DateTime timeStamp = DateTime.UtcNow;
			// The fields are joined without padding or separators, so the string's length varies
			// with the date.
			return timeStamp.Year.ToString() + timeStamp.Month.ToString()
				+ timeStamp.Day.ToString() + timeStamp.Hour.ToString()
				+ timeStamp.Minute.ToString() + timeStamp.Second.ToString()
				+ timeStamp.Millisecond.ToString();
		}

		/// <summary>
		/// Never returns null or empty: a GUID with "-" and a random number from 1 to
		/// int.MaxValue-1 appended, or, if that throws or comes out empty, a random number joined
		/// by "-" to the UTC stamp.
		/// </summary>
		static string SafeGUID()
		{
			string guidStr = null;
			try
			{
				System.Guid guid = System.Guid.NewGuid();
				if (!guid.Equals(System.Guid.Empty))
				{
					string guidTmpStr = guid.ToString();
					if (!string.IsNullOrEmpty(guidTmpStr))
					{
						guidStr = guidTmpStr + "-" + UnityEngine.Random.Range(1, int.MaxValue);
					}
				}
			}
			catch (System.Exception e)
			{
				guidStr = null;
				Debug.LogException(e);
			}

			// This could happen if guid is not supported by the device.
			if (string.IsNullOrEmpty(guidStr))
			{
				guidStr = UnityEngine.Random.Range(1, int.MaxValue) + "-" + GetUTCTimeStamp();
			}

			return guidStr;
		}

		private const string DEVICE_ID_KEY = "CustomDeviceId";

		// Gets a unique ID associated with the device
		public static string CustomDeviceId()
		{
			string customDeviceId = PlayerPrefs.GetString(DEVICE_ID_KEY, null);
			if (!string.IsNullOrEmpty(customDeviceId))
			{
				return customDeviceId;
			}

			// Saved at once with PlayerPrefs.Save, so the identifier is on disk before any later
			// crash and the next launch reads the same value.
			customDeviceId = SafeGUID();
			PlayerPrefs.SetString(DEVICE_ID_KEY, customDeviceId);
			PlayerPrefs.Save();
			return customDeviceId;
		}

		public static string RandomUserName()
		{
			return SafeGUID();
		}

		public static string RandomPassword()
		{
			byte[] bytes = new byte[16];
			using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
			{
				rng.GetBytes(bytes);
			}
			// Guid needs exactly 16 bytes; the result is 36 characters including hyphens.
			return new System.Guid(bytes).ToString();
		}

		public static void GetTimeWithDay(long remainingTime, out int days, out int hours, out int minutes)
		{
			if (remainingTime > 0)
			{
				days = (int)(remainingTime / 86400f);
				hours = (int)(remainingTime % 86400f / 3600f);
				minutes = (int)(remainingTime % 3600f / 60f);

				// Minutes are rounded up by adding one, so 90 seconds shows as 0d 0h 2m.
				minutes = minutes + 1;

				int adjustment = 0;
				if (minutes == 60)
				{
					minutes = 0;
					hours = hours + 1;
					adjustment++;
				}

				if (hours == 24)
				{
					hours = 0;
					adjustment++;
				}

				// Both carries happen only when the time rolls over a whole day: 86399 s gives 0
				// days 23 h 59 m, the minutes become 60 and the hours 24, both reset to 0, and
				// days becomes 1.
				if (adjustment == 2)
				{
					days = days + 1;
				}
			}
			else
			{
				days = hours = minutes = 0;
			}
		}

		public static void GetTime(long remainingTime, out int hours, out int minutes, out int seconds)
		{
			if (remainingTime > 0)
			{
				// Whole days are dropped by the modulo, so 90000 s gives 1 h 0 m 0 s; 3725 s gives
				// 1 h 2 m 5 s.
				hours = (int)(remainingTime % 86400f / 3600f);
				minutes = (int)(remainingTime % 3600f / 60f);
				seconds = (int)Mathf.Round(remainingTime % 60f);

				if (seconds == 60)
				{
					minutes = minutes + 1;
					seconds = 0;
				}

				if (minutes == 60)
				{
					minutes = 0;
					hours = hours + 1;
				}
			}
			else
			{
				hours = minutes = seconds = 0;
			}
		}
	}
}
