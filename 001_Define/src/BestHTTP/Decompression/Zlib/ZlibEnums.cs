/*
 * Options and states for the zlib compression code: mode, strategy, flush level, block progress
 * and stream format.
 */
namespace BestHTTP.Decompression.Zlib
{
    internal enum BlockState
    {
        NeedMore = 0,
        BlockDone,
        FinishStarted,
        FinishDone
    }

    public enum CompressionMode
    {
        Compress = 0,
        Decompress = 1
    }

    public enum CompressionStrategy
    {
        Default = 0,
        Filtered = 1,
        HuffmanOnly = 2
    }

    internal enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }

    public enum FlushType
    {
        /// <summary>
        /// Flush levels rise from None 0 to Finish 4.
        /// </summary>
        None = 0,
        Partial,
        Sync,
        Full,
        Finish
    }

    internal enum ZlibStreamFlavor
    {
        /// <summary>
        /// Explicit consecutive values, from 1950 to 1952.
        /// </summary>
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}
