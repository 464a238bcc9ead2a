/*
 * Registers LitJson conversions in the static constructor: floats are written as doubles, JSON
 * doubles are read into float members, and ints into long members. ToObject and ToJson forward to
 * LitJson.JsonMapper.
 */
using System;
using LitJson;


public class JsonMapper{
	#region Custom Impl
	static JsonMapper() {
		{	// Object -> string
			ExporterFunc<float> func = (float obj, JsonWriter writer) => {
				writer.Write(System.Convert.ToDouble(obj));
				return;
			};
			LitJson.JsonMapper.RegisterExporter(func);
		}

		// string -> Object
		{	//json -> double
			ImporterFunc<double, float> func = (double input) => {
				return System.Convert.ToSingle(input);
			};
			LitJson.JsonMapper.RegisterImporter(func);
		}
		{	//json -> int
			ImporterFunc<int, long> func = (int input) => {
				return System.Convert.ToInt64(input);
			};
			LitJson.JsonMapper.RegisterImporter(func);
		}
	}
	#endregion



	#region Custom Impl
	/// <summary>
	/// Calling either method first runs the static constructor, so the conversions are registered
	/// before any mapping happens.
	/// </summary>
	static public T ToObject<T>(string json){
		return LitJson.JsonMapper.ToObject<T>(json);
	}
	static public string ToJson(object obj){
		return LitJson.JsonMapper.ToJson(obj);
	}
	#endregion
}
