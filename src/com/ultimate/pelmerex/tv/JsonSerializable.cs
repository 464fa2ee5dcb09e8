/*
 * Self-typed JSON base: a class declared Foo : JsonSerializable<Foo> gets Foo.fromJson, and toJson
 * serializes the instance.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    
    public abstract class JsonSerializable<T>
    {
        public static T fromJson(string json)
        {
            return (T) JsonConvert.DeserializeObject(json, typeof(T));
        }

        public string toJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
