// Stand-in for the PlayFab SDK's JSON helpers (PlayFab.Json): JsonObject, the form a CloudScript
// function's returned object takes in ExecuteCloudScriptResult.FunctionResult, and JsonWrapper,
// handed on to Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PlayFab.Json
{
	public class JsonObject : Dictionary<string, object>
	{
	}

	public static class JsonWrapper
	{
		public static T DeserializeObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
