// Stand-in for the serializer the game bundles (Sirenix/Odin: SerializationUtility, DataFormat,
// OdinSerializeAttribute), which hands the work on to Newtonsoft.Json, for the async task type it
// bundles (Cysharp's UniTask, on top of System.Threading.Tasks), and for the save-data namespaces
// the plug-ins import.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Sirenix.Serialization
{
    /// <summary>The format a value is written in.</summary>
    public enum DataFormat
    {
        Binary,
        JSON,
        Nodes,
    }

    /// <summary>Marks a member that is serialized even though it is not public.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class OdinSerializeAttribute : Attribute
    {
    }

    /// <summary>
    /// Writes a value with everything it holds, and reads it back as a new object graph. Every format
    /// is JSON text in UTF-8 here (written by Newtonsoft.Json); the object's fields are written, with
    /// the type where it differs from the declared one and with shared references kept. References to
    /// engine objects (scene objects, assets) are not data and are written as null.
    /// </summary>
    public static class SerializationUtility
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldContractResolver(),
            Converters = { new EngineObjectConverter() },
            TypeNameHandling = TypeNameHandling.Auto,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static byte[] SerializeValue<T>(T value, DataFormat format)
        {
            using var text = new StringWriter();
            // A serializer per call, so the references it numbers stay within one value.
            JsonSerializer.Create(_settings).Serialize(text, value, typeof(T));
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format)
        {
            using var text = new StringReader(Encoding.UTF8.GetString(bytes));
            return (T)JsonSerializer.Create(_settings).Deserialize(text, typeof(T));
        }

        /// <summary>
        /// Writes the instance fields of the game's types, public or not, and no properties. Fields
        /// marked NonSerialized or JsonIgnore, and delegates, are left out. Objects are made without
        /// running a constructor, as they were when written.
        /// </summary>
        private sealed class FieldContractResolver : DefaultContractResolver
        {
            private const BindingFlags _fields =
                BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (IsSystemType(objectType))
                {
                    return contract;
                }

                contract.Properties.Clear();
                var names = new HashSet<string>();
                for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(_fields).Where(Writes))
                    {
                        string name = names.Add(field.Name) ? field.Name : type.Name + "." + field.Name;
                        names.Add(name);
                        contract.Properties.Add(new JsonProperty
                        {
                            PropertyName = name,
                            UnderlyingName = field.Name,
                            DeclaringType = type,
                            PropertyType = field.FieldType,
                            ValueProvider = new ReflectionValueProvider(field),
                            Readable = true,
                            Writable = true,
                        });
                    }
                }

                ConstructorInfo constructor = objectType.GetConstructor(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                contract.OverrideCreator = null;
                contract.DefaultCreatorNonPublic = false;
                contract.DefaultCreator = objectType.IsValueType || constructor == null
                    ? () => FormatterServices.GetUninitializedObject(objectType)
                    : () => constructor.Invoke(null);
                return contract;
            }

            private static bool Writes(FieldInfo field) =>
                !field.IsNotSerialized
                && !field.IsDefined(typeof(JsonIgnoreAttribute), true)
                && !typeof(Delegate).IsAssignableFrom(field.FieldType);

            private static bool IsSystemType(Type type) =>
                type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System.", StringComparison.Ordinal));
        }

        /// <summary>Writes a reference to an engine object as null, and reads it back as null.</summary>
        private sealed class EngineObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(UnityEngine.Object).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteNull();

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return null;
            }
        }
    }
}

namespace Cysharp.Threading.Tasks
{
    using System.Threading.Tasks;

    /// <summary>An awaitable piece of work; the default one is already done.</summary>
    public readonly struct UniTask
    {
        private readonly Task task;

        public UniTask(Task task) => this.task = task;

        /// <summary>The work as a task; a done one for the default.</summary>
        public Task AsTask() => task ?? Task.CompletedTask;
    }

    public static class UniTaskExtensions
    {
        /// <summary>Lets the work run on without waiting for it; a failure goes to the handler.</summary>
        public static void Forget(this UniTask task, Action<Exception> exceptionHandler, bool handleExceptionOnMainThread = true)
        {
            task.AsTask().ContinueWith(done =>
            {
                if (done.IsFaulted)
                {
                    exceptionHandler?.Invoke(done.Exception?.GetBaseException());
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}

// The plug-ins import these namespaces of the game's save code without naming any of their types.
namespace SaveData
{
    /// <summary>Something a save holds.</summary>
    public class SaveDataBase
    {
    }
}

namespace ResourceLibrary
{
    /// <summary>A library of the game's resources.</summary>
    public class ResourceLibraryBase
    {
    }
}

namespace Core.GameData
{
    /// <summary>The game's data.</summary>
    public class GameDataBase
    {
    }
}
