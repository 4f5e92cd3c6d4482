// Stand-in for Unity's JsonUtility, handed on to Newtonsoft.Json with Unity's field rules: public
// or [SerializeField] instance fields only, no properties, no [NonSerialized] fields, nested
// classes only when [Serializable], no dictionaries. In a Resources asset, a field that refers to
// another asset holds its Resources path (a ScriptableObject is loaded from it, art becomes a
// blank placeholder) or, for a ScriptableObject, the object itself inline.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	/// <summary>
	/// Reading only: Unity's JsonUtility also has ToJson.
	/// </summary>
	public static class JsonUtility
	{
		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldResolver(),
			Converters = { new AssetReferenceConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		/// <summary>
		/// Accepts a ScriptableObject type, which Unity's FromJson rejects.
		/// </summary>
		public static T FromJson<T>(string json)
		{
			if (json == null) throw new ArgumentNullException(nameof(json));
			T result = JsonConvert.DeserializeObject<T>(json, settings);
			if (result == null) result = (T)Activator.CreateInstance(typeof(T), true);
			return result;
		}

		/// <summary>
		/// Internal here, though public in Unity.
		/// </summary>
		internal static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonConvert.PopulateObject(json, objectToOverwrite, settings);
		}

		private class UnityFieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				return SerializedFields.SerializedOf(objectType).Where(f => Serializable(f.FieldType)).Cast<MemberInfo>().ToList();
			}

			private static bool Serializable(Type t)
			{
				// Any struct passes here; Unity serializes a struct of its own only when it is
				// [Serializable].
				if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType) return true;
				if (t.IsArray) return Serializable(t.GetElementType());
				// Lists and arrays of lists or arrays pass here, though Unity does not serialize
				// them.
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
				return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IDictionary).IsAssignableFrom(t);
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				if (typeof(ScriptableObject).IsAssignableFrom(objectType)) contract.DefaultCreator = () => ScriptableObject.CreateInstance(objectType);
				else if (contract.DefaultCreator == null && !objectType.IsAbstract) contract.DefaultCreator = () => Activator.CreateInstance(objectType, true);
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType)) contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				return contract;
			}
		}

		private class AssetReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return typeof(Object).IsAssignableFrom(objectType);
			}

			public override bool CanWrite { get { return false; } }

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return null;
				if (reader.TokenType == JsonToken.String)
				{
					string path = (string)reader.Value;
					return path.Length == 0 ? null : Resources.Load(path, objectType);
				}
				JObject inline = JObject.Load(reader);
				if (!typeof(ScriptableObject).IsAssignableFrom(objectType)) return Resources.Placeholder(objectType, (string)inline["name"] ?? "");
				ScriptableObject so = ScriptableObject.CreateInstance(objectType);
				using (JsonReader inner = inline.CreateReader()) serializer.Populate(inner, so);
				return so;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
