/*
 * Declares a lookup for serializers, either by file extension or by accept and content type header
 * values, with a fallback writer.
 */
namespace Valrinor.Base.Pathfinding.Serialization.JsonFx
{
    /// <summary>
    /// Locates a data writer which can service a request.
    /// </summary>
    public interface IDataWriterProvider
    {
        #region Properties

        /// <summary>
        /// Gets the default data writer if one cannot otherwise be located for a request.
        /// </summary>
        IDataWriter DefaultDataWriter
        {
            get;
        }

        #endregion Properties

        #region Methods

        IDataWriter Find(string extension);

        /// <summary>
        /// Takes both header values, so a match can depend on either.
        /// </summary>
        IDataWriter Find(string acceptHeader, string contentTypeHeader);

        #endregion Methods
    }
}
