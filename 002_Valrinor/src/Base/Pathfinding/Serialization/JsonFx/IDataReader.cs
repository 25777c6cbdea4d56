/*
 * Declares what a deserializer must offer: the content type it handles and a way to read text into
 * an object.
 */
namespace Valrinor.Base.Pathfinding.Serialization.JsonFx
{
    using System;
    using System.IO;

    /// <summary>
    /// Data deserializer contract.
    /// </summary>
    public interface IDataReader
    {
        #region Properties

        /// <summary>
        /// Gets the content type which this contract handles.
        /// </summary>
        string ContentType
        {
            get;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Data names the target type, and the built object is returned as object.
        /// </summary>
        object Deserialize(TextReader input, Type data);

        #endregion Methods
    }
}
