/*
 * ReadJson and WriteJson mirror each other: one fills the object from a JsonReader, the other
 * emits it through a JsonWriter.
 */
namespace Valrinor.Base.Pathfinding.Serialization.JsonFx
{
    /// <summary>
    /// Types which implement this interface can serialize
    /// themselves and will be tasked with doing so.
    /// </summary>
    public interface IJsonSerializable
    {
        #region Methods

        void ReadJson(JsonReader reader);

        void WriteJson(JsonWriter writer);

        #endregion Methods
    }
}
