/*
 * Delegates that write an object to a JsonWriter, untyped internally, generic publicly.
 */
namespace LitJson
{
    internal delegate void ExporterFunc ( object obj, JsonWriter writer );

    public delegate void ExporterFunc<T> ( T obj, JsonWriter writer );
}
