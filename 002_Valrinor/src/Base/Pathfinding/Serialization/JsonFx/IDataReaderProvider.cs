/*
 * Declares a lookup that picks a reader from a content type header value.
 */
namespace Valrinor.Base.Pathfinding.Serialization.JsonFx
{
    /// <summary>
    /// Locates a data reader which can service a request.
    /// </summary>
    public interface IDataReaderProvider
    {
        #region Methods

        IDataReader Find(string contentTypeHeader);

        #endregion Methods
    }
}
