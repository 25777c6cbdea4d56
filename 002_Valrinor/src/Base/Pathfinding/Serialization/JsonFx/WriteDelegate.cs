namespace Valrinor.Base.Pathfinding.Serialization.JsonFx
{
    /// <summary>
    /// Delegate for writing typed objects.
    /// </summary>
    /// <typeparam name="T">The type of object this delegate can write.</typeparam>
    /// <param name="writer">The <see cref="JsonWriter"/> which to write object tokens to.</param>
    /// <param name="value">The typed object value to write.</param>
    public delegate void WriteDelegate<T>(JsonWriter writer, T value);
}
