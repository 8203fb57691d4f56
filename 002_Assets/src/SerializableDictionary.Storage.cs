/*
 * Wraps one value of type T in a single public field.
 */
using UnityEngine;

public static class SerializableDictionary
{
    public class Storage<T>
    {
        public T data;
    }
}
