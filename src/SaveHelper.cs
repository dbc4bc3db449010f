/*
 * Static helpers that write objects with BinaryFormatter to files or byte arrays and read them
 * back. Relative paths go under Application.persistentDataPath. Both loaders install SaveBinder,
 * which limits the types a stream may name to this game's assembly and some core library types.
 * Failures are logged and turned into false or null instead of being thrown.
 */
using UnityEngine;

using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/************************************************************************/
/* Binary Serializer Helper                                             */
/************************************************************************/

public static class SaveHelper {

	// Only allows types of the game itself and basic value and collection types of the core library
	sealed class SaveBinder : SerializationBinder
	{
		/// <summary>
		/// Rejects any assembly other than the core library and the game's own assembly, then
		/// resolves the type and checks it with IsAllowed. Any rejection throws, and the loaders
		/// catch it and return null.
		/// </summary>
		public override System.Type BindToType(string _AssemblyName, string _TypeName)
		{
			string tName = new AssemblyName(_AssemblyName).Name;

			if (tName != typeof(object).Assembly.GetName().Name && tName != typeof(SaveHelper).Assembly.GetName().Name)
				throw new SerializationException("Unexpected type " + _TypeName);

			System.Type tType = System.Type.GetType(_TypeName + ", " + _AssemblyName);

			if (tType == null || !IsAllowed(tType))
				throw new SerializationException("Unexpected type " + _TypeName);

			return tType;
		}

		/// <summary>
		/// Arrays are judged by their element type, and generic types by each type argument as well
		/// as by the type itself. Game types pass. Core types pass only as primitives, enums,
		/// string, decimal, DateTime, TimeSpan or System.Collections.Generic types. For example,
		/// List&lt;GameSave&gt; passes, but Dictionary&lt;string, object&gt; fails on object.
		/// </summary>
		private static bool IsAllowed(System.Type _Type)
		{
			if (_Type.IsArray)
				return IsAllowed(_Type.GetElementType());

			if (_Type.IsGenericType)
			{
				foreach (System.Type tArg in _Type.GetGenericArguments())
				{
					if (!IsAllowed(tArg))
						return false;
				}
			}

			if (_Type.Assembly == typeof(SaveHelper).Assembly)
				return true;

			if (_Type.Assembly != typeof(object).Assembly)
				return false;

			if (_Type.IsPrimitive || _Type.IsEnum || _Type == typeof(string) || _Type == typeof(decimal)
			    || _Type == typeof(System.DateTime) || _Type == typeof(System.TimeSpan))
				return true;

			return _Type.Namespace == "System.Collections.Generic";
		}
	}

	public static bool Save<T>(T _ToSerialize, string _Url, bool _RelativePath) where T: class
	{
		try 
		{
			// Relative paths are joined with a forward slash under the persistent data folder.
			if (_RelativePath)
				_Url = Application.persistentDataPath + "/" + _Url;

			BinaryFormatter 	tBinaryFormatter = new BinaryFormatter();

			using (FileStream tFile = File.Create(_Url))
			{
				tBinaryFormatter.Serialize(tFile, _ToSerialize);
			}
			
			return true;
		}
		catch (System.Exception _ex)
		{
			Debug.LogException(_ex);
		}
		
		return false;
	}
	
	public static T Load<T>(string _Url, bool _RelativePath) where T: class
	{
		try 
		{
			if (_RelativePath)
				_Url = Application.persistentDataPath + "/" + _Url;

			// A missing file returns null without logging anything.
			if (File.Exists(_Url))
			{
				object tToReturn = null;

				BinaryFormatter 	tBinaryFormatter = new BinaryFormatter();
				// Without this binder, the formatter would build any type the stream names.
				tBinaryFormatter.Binder = new SaveBinder();

				using (FileStream tFile = File.Open(_Url, FileMode.Open))
				{
					tToReturn = tBinaryFormatter.Deserialize(tFile);
				}
				
				// A result that is not a T becomes null through the as cast.
				if (tToReturn != null)
					return (tToReturn as T);
			}
		}
		catch (System.Exception _ex)
		{
			Debug.LogException(_ex);
		}
		
		return null;
	}

	public static bool SaveByte<T>(T _ToSerialize, out byte[] _ByteArray) where T: class
	{
		_ByteArray = null;

		try 
		{			
			BinaryFormatter 	tBinaryFormatter = new BinaryFormatter();
			
			using (MemoryStream tFile = new MemoryStream())
			{
				tBinaryFormatter.Serialize(tFile, _ToSerialize);
				// ToArray returns the written data only, not the spare capacity of the buffer.
				_ByteArray = tFile.ToArray();
			}

			return true;
		}
		catch (System.Exception _ex)
		{
			Debug.LogException(_ex);
		}
		
		return false;
	}
	
	public static T LoadByte<T>(byte[] _ByteArray) where T: class
	{
		try 
		{
			object tToReturn = null;
				
			BinaryFormatter 	tBinaryFormatter = new BinaryFormatter();
			tBinaryFormatter.Binder = new SaveBinder();
			
			using (MemoryStream tFile = new MemoryStream(_ByteArray))
			{
				tToReturn = tBinaryFormatter.Deserialize(tFile);
			}
			
			if (tToReturn != null)
				return (tToReturn as T);

		}
		catch (System.Exception _ex)
		{
			Debug.LogException(_ex);
		}
		
		return null;
	}
}
