/*
 * Delegates that convert an input into another value, untyped internally, generic publicly.
 */
using System;


namespace LitJson
{
    internal delegate Object ImporterFunc ( Object input );

    public delegate TValue ImporterFunc<TJson,TValue> ( TJson input );
}
