/*
 * Generic predicate delegate that tells whether an item of type T matches.
 */
using System;

namespace Shared
{
    public delegate Boolean Criterion<T>(T item);
}
