/*
 * Declares what a serializer must offer: the content type, text encoding and file extension it
 * describes, plus writing an object as text.
 */
namespace Valrinor.Base.Pathfinding.Serialization.JsonFx
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Data serializer contract.
    /// </summary>
    public interface IDataWriter
    {
        #region Properties

        /// <summary>
        /// Gets the content type which this contract handles.
        /// </summary>
        string ContentType
        {
            get;
        }

        /// <summary>
        /// Encoding to use for the serialized output.
        /// </summary>
        Encoding ContentEncoding
        {
            get;
        }

        /// <summary>
        /// Gets the preferred file extension for serialized data.
        /// </summary>
        string FileExtension
        {
            get;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Counterpart of IDataReader.Deserialize: writes the given object as text to the output
        /// writer.
        /// </summary>
        void Serialize(TextWriter output, object data);

        #endregion Methods
    }
}
