// Small working replacement for Easy Save 2 (ES2, ES2Type, ES2Writer, ES2Reader, ES2Internal):
// tagged values in files under Application.persistentDataPath, obfuscated with a password when the
// path asks for it. A type with an ES2Type (found when Easy Save sets itself up) goes through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ES2Internal;
using UnityEngine;

public static class ES2 {
    public static bool initialised { get; private set; }

    public static void Save<T>(T data, string path) {
        var p = new ES2Path(path);
        var stream = new MemoryStream();
        new ES2Writer(new BinaryWriter(stream)).Write(data);
        var tags = p.ReadTags();
        tags[p.tag] = p.Obfuscate(stream.ToArray());
        p.WriteTags(tags);
    }

    public static T Load<T>(string path) => Reader(path).Read<T>();
    public static List<T> LoadList<T>(string path) => Load<List<T>>(path);
    public static T[] LoadArray<T>(string path) => Load<T[]>(path);
    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path) => Load<Dictionary<TKey, TValue>>(path);

    public static bool Exists(string path) {
        var p = new ES2Path(path);
        return p.ReadTags().ContainsKey(p.tag);
    }

    private static ES2Reader Reader(string path) {
        var p = new ES2Path(path);
        if (!p.ReadTags().TryGetValue(p.tag, out var bytes)) {
            throw new KeyNotFoundException("No tag " + p.tag + " in " + p.file);
        }
        return new ES2Reader(new BinaryReader(new MemoryStream(p.Obfuscate(bytes))));
    }

    /// <summary>Finds every ES2Type in the loaded assemblies, once.</summary>
    internal static void Init() {
        if (initialised) {
            return;
        }
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
            Type[] types;
            try {
                types = assembly.GetTypes();
            } catch (System.Reflection.ReflectionTypeLoadException e) {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (var t in types.Where(t => t.IsSubclassOf(typeof(ES2Type)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)) {
                var es2Type = (ES2Type)Activator.CreateInstance(t);
                ES2Type.Types[es2Type.type] = es2Type;
            }
        }
        initialised = true;
    }
}

public abstract class ES2Type {
    internal static readonly Dictionary<Type, ES2Type> Types = new Dictionary<Type, ES2Type>();

    public int key;
    public Type type;

    protected ES2Type(Type type) {
        this.type = type;
    }

    public abstract void Write(object data, ES2Writer writer);
    public abstract object Read(ES2Reader reader);

    public virtual void Read(ES2Reader reader, object obj) {
        throw new NotSupportedException(type + " can't be read into an object");
    }

    /// <summary>A component comes on a new GameObject of its own.</summary>
    public static T GetOrCreate<T>() where T : class {
        if (typeof(Component).IsAssignableFrom(typeof(T))) {
            var go = new GameObject(typeof(T).Name);
            var method = typeof(GameObject).GetMethod(nameof(GameObject.AddComponent)).MakeGenericMethod(typeof(T));
            return (T)method.Invoke(go, null);
        }
        return (T)Activator.CreateInstance(typeof(T));
    }
}

public sealed class ES2_float : ES2Type {
    public ES2_float() : base(typeof(float)) { }
    public override void Write(object data, ES2Writer writer) => writer.writer.Write((float)data);
    public override object Read(ES2Reader reader) => reader.reader.ReadSingle();
}

public class ES2Writer {
    public BinaryWriter writer;

    public ES2Writer(BinaryWriter writer) {
        this.writer = writer;
    }

    public void Write<T>(T data) => Write(data, typeof(T));

    /// <summary>Collections are written as a count followed by their items.</summary>
    private void Write(object data, Type t) {
        if (ES2Type.Types.TryGetValue(t, out var es2Type)) {
            es2Type.Write(data, this);
        } else if (t.IsEnum) {
            writer.Write(Convert.ToInt32(data));
        } else if (data is IDictionary dictionary) {
            var args = t.GetGenericArguments();
            writer.Write(dictionary.Count);
            foreach (DictionaryEntry entry in dictionary) {
                Write(entry.Key, args[0]);
                Write(entry.Value, args[1]);
            }
        } else if (data is IList list) {
            var item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            writer.Write(list.Count);
            foreach (var x in list) {
                Write(x, item);
            }
        } else {
            switch (data) {
                case int i: writer.Write(i); break;
                case bool b: writer.Write(b); break;
                case byte b: writer.Write(b); break;
                case string s: writer.Write(s); break;
                case Vector2 v: Floats(v.x, v.y); break;
                case Vector3 v: Floats(v.x, v.y, v.z); break;
                case Quaternion q: Floats(q.x, q.y, q.z, q.w); break;
                case Color c: Floats(c.r, c.g, c.b, c.a); break;
                default: throw new NotSupportedException("Easy Save can't write " + t);
            }
        }
    }

    private void Floats(params float[] values) => Array.ForEach(values, writer.Write);
}

public class ES2Reader {
    public BinaryReader reader;

    public ES2Reader(BinaryReader reader) {
        this.reader = reader;
    }

    public T Read<T>() => (T)Read(typeof(T));

    public T[] ReadArray<T>(ES2Type type) {
        var items = new T[reader.ReadInt32()];
        for (int i = 0; i < items.Length; i++) {
            items[i] = (T)type.Read(this);
        }
        return items;
    }

    private object Read(Type t) {
        if (ES2Type.Types.TryGetValue(t, out var es2Type)) {
            return es2Type.Read(this);
        }
        if (t.IsEnum) {
            return Enum.ToObject(t, reader.ReadInt32());
        }
        if (t.IsArray || t.IsGenericType) {
            var args = t.IsArray ? new[] { t.GetElementType() } : t.GetGenericArguments();
            int count = reader.ReadInt32();
            if (t.IsArray) {
                var array = Array.CreateInstance(args[0], count);
                for (int i = 0; i < count; i++) {
                    array.SetValue(Read(args[0]), i);
                }
                return array;
            }
            var collection = Activator.CreateInstance(t);
            for (int i = 0; i < count; i++) {
                if (collection is IDictionary dictionary) {
                    dictionary.Add(Read(args[0]), Read(args[1]));
                } else {
                    ((IList)collection).Add(Read(args[0]));
                }
            }
            return collection;
        }
        if (t == typeof(int)) return reader.ReadInt32();
        if (t == typeof(bool)) return reader.ReadBoolean();
        if (t == typeof(byte)) return reader.ReadByte();
        if (t == typeof(string)) return reader.ReadString();
        if (t == typeof(Vector2)) return new Vector2(reader.ReadSingle(), reader.ReadSingle());
        if (t == typeof(Vector3)) return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        if (t == typeof(Quaternion)) return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        if (t == typeof(Color)) return new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        throw new NotSupportedException("Easy Save can't read " + t);
    }
}

namespace ES2Internal {
    /// <summary>
    /// A path such as "file?tag=T&amp;encrypt=true&amp;encryptiontype=obfuscate&amp;password=P": the
    /// file holds each tag's bytes, obfuscated with the password when asked.
    /// </summary>
    internal class ES2Path {
        public readonly string file, tag;
        private readonly byte[] _password;

        public ES2Path(string path) {
            ES2.Init();
            var parts = path.Split('?');
            file = Path.Combine(Application.persistentDataPath, parts[0]);
            var settings = (parts.Length > 1 ? parts[1] : "").Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Split('=')).ToDictionary(s => s[0], s => s.Length > 1 ? s[1] : "");
            tag = settings.TryGetValue("tag", out var t) ? t : "";
            if (settings.TryGetValue("encrypt", out var e) && e == "true" && settings.TryGetValue("encryptiontype", out var kind) && kind == "obfuscate") {
                _password = Encoding.UTF8.GetBytes(settings.TryGetValue("password", out var p) ? p : "");
            }
        }

        /// <summary>XOR with the password; applied twice it gives back the bytes.</summary>
        public byte[] Obfuscate(byte[] bytes) {
            if (_password == null || _password.Length == 0) {
                return bytes;
            }
            return bytes.Select((b, i) => (byte)(b ^ _password[i % _password.Length])).ToArray();
        }

        public Dictionary<string, byte[]> ReadTags() {
            var tags = new Dictionary<string, byte[]>();
            if (!File.Exists(file)) {
                return tags;
            }
            using var reader = new BinaryReader(File.OpenRead(file));
            for (int i = reader.ReadInt32(); i > 0; i--) {
                var name = reader.ReadString();
                tags[name] = reader.ReadBytes(reader.ReadInt32());
            }
            return tags;
        }

        public void WriteTags(Dictionary<string, byte[]> tags) {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using var writer = new BinaryWriter(File.Create(file));
            writer.Write(tags.Count);
            foreach (var pair in tags) {
                writer.Write(pair.Key);
                writer.Write(pair.Value.Length);
                writer.Write(pair.Value);
            }
        }
    }
}
