using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace BinarySerializationDeepCopy
{
    public static class ExtObject
    {
        /// <summary>
        /// Every type in the object graph must be serializable, or Serialize throws; the copy
        /// shares no references with the source.
        /// </summary>
        public static T DeepCopy<T>(this T objectToCopy)
        {
            // Create a memory stream to serialize the object in 
            // to memory
            MemoryStream memoryStream = new MemoryStream();     // Create object to persist memory in
            BinaryFormatter formatter = new BinaryFormatter();  // Create Serializer

            // Serialize object
            formatter.Serialize(memoryStream, objectToCopy);
            // Rewind so Deserialize reads what was just written.
            memoryStream.Position = 0;

            // Deserialize object to a new instance of T (copy)
            T copyofSourceObject = (T)formatter.Deserialize(memoryStream);

            // Afterwards, release the memory stream
            memoryStream.Close();
            memoryStream.Dispose();

            return copyofSourceObject;
        }
    }
}
