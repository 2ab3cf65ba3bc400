/*
 * Hands out one cached IBinarySerializer<T> per type and builds serializers for generic types and
 * arrays by reflection on the first request. GetSerializer checks the cache first. It then maps a
 * generic type's definition to a serializer definition, and after that treats an array as
 * ArraySerializer of its element type. Whatever it builds is cached; any other type throws
 * NotSupportedException. Serializers for composite types, such as KeyValuePairSerializer, call
 * back into GetSerializer from their constructors, so nested types resolve recursively.
 */
using System;
using System.Collections.Generic;

using ElteVan.Mimicry.Utility.Extensions;

using UnityEngine;

namespace ElteVan.Mimicry.Utility.Serialization.Binary
{
    /// <summary>
    /// A factory class that creates and manages instances of serializers for different types.
    /// </summary>
    public static class BinarySerializerFactory
    {
        /// <summary>
        /// Cache for storing cached serializer instances
        /// </summary>
        private static readonly Dictionary<Type, object> serializers = new Dictionary<Type, object>();

        /// <summary>
        /// Cache for storing generic serializer types.
        /// </summary>
        private static readonly Dictionary<Type, Type> genericSerializerTypes = new Dictionary<Type, Type>
        {
            { typeof(KeyValuePair<,>), typeof(KeyValuePairSerializer<,>) },
            { typeof(Array), typeof(ArraySerializer<>) },
        };

        /// <summary>
        /// Static constructor to initialize the factory.
        /// </summary>
        static BinarySerializerFactory()
        {
            // String and ObscuredInt get fixed serializers registered up front; every other type
            // reaches the cache only through GetSerializer.
            RegisterSerializer(new StringSerializer());
            RegisterSerializer(new ObscuredIntSerializer());
        }

        /// <summary>
        /// Retrieves a serializer for the specified type.
        /// </summary>
        /// <typeparam name="T">The type for which to retrieve the serializer.</typeparam>
        /// <returns>The serializer instance.</returns>
        /// <exception cref="NotSupportedException">Thrown when the specified type is not supported.</exception>
        public static IBinarySerializer<T> GetSerializer<T>()
        {
            Type type = typeof(T);
            // RegisterSerializer stores entries under typeof(T), so a hit here returns the
            // instance built on an earlier call.
            if (serializers.TryCastValue(type, out IBinarySerializer<T> serializer))
                return serializer;

            // Arrays are not generic types, so int[] skips this branch and reaches the array
            // branch below as ArraySerializer<int>.
            if (type.IsGenericType && TryCreateGenericSerializer(out serializer))
            {
                RegisterSerializer(serializer);
                return serializer;
            }

            if (type.IsArray && TryCreateArraySerializer(out serializer))
            {
                RegisterSerializer(serializer);
                return serializer;
            }

            // Reached for unregistered non-generic types, generic types with no mapping, and
            // failed constructions. For example, KeyValuePair<int, string> fails because no int
            // serializer exists: the pair serializer's constructor throws, the failure is logged,
            // and control ends here.
            throw new NotSupportedException($"Type {typeof(T).FullName} is not supported");
        }

        /// <summary>
        /// Attempts to create a generic serializer.
        /// </summary>
        private static bool TryCreateGenericSerializer<T>(out IBinarySerializer<T> serializer)
        {
            Type type = typeof(T);
            Type definition = type.GetGenericTypeDefinition();
            Type[] arguments = type.GetGenericArguments();

            if (genericSerializerTypes.TryGetValue(definition, out Type serializerType))
            {
                // Passes the closed type's arguments, so KeyValuePair<string, ObscuredInt> becomes
                // KeyValuePairSerializer<string, ObscuredInt>.
                return TryCreateGenericInstance(serializerType, arguments, out serializer);
            }

            serializer = null;
            return false;
        }

        /// <summary>
        /// Attempts to create an array serializer.
        /// </summary>
        private static bool TryCreateArraySerializer<T>(out IBinarySerializer<T> serializer)
        {
            // Uses the element type, so string[] becomes ArraySerializer<string>.
            Type[] arguments = new[] { typeof(T).GetElementType() };
            return TryCreateGenericInstance(typeof(ArraySerializer<>), arguments, out serializer);
        }

        /// <summary>
        /// Attempts to create a generic instance.
        /// </summary>
        private static bool TryCreateGenericInstance<T>(Type definition, Type[] arguments, out T instance)
        {
            try
            {
                Type specificType = definition.MakeGenericType(arguments);
                // Activator calls the parameterless constructor, so a serializer created this way
                // needs one. Exceptions from that constructor, including a wrapped
                // NotSupportedException from a nested GetSerializer, land in the catch.
                instance = (T) Activator.CreateInstance(specificType);
                return true;
            }
            catch (Exception e)
            {
                // Failures are logged rather than rethrown, so GetSerializer can fall through to
                // its final NotSupportedException.
                Debug.LogException(e);
                instance = default(T);
                return false;
            }
        }

        /// <summary>
        /// Registers a serializer instance for the specified type.
        /// </summary>
        private static void RegisterSerializer<T>(IBinarySerializer<T> serializer)
        {
            // Indexer assignment overwrites, so registering the same type twice keeps the later
            // instance.
            serializers[typeof(T)] = serializer;
        }
    }
}
