// Stand-in for Easy Save 2: a small working replacement that keeps saves under
// Application.persistentDataPath. "file?tag=name" keeps several tagged values in one file;
// ES2Writer and ES2Reader write and read a file's values in order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class ES2
{
    internal static string PathOf(string file)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        return Path.Combine(Application.persistentDataPath, file);
    }

    static void Split(string identifier, out string file, out string tag)
    {
        int q = identifier.IndexOf("?tag=", StringComparison.Ordinal);
        file = PathOf(q < 0 ? identifier : identifier.Substring(0, q));
        tag = q < 0 ? string.Empty : identifier.Substring(q + 5);
    }

    static Dictionary<string, string> ReadTags(string file) =>
        File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]))
            : new Dictionary<string, string>();

    static void WriteTags(string file, Dictionary<string, string> tags) =>
        File.WriteAllLines(file, tags.Select(t => Uri.EscapeDataString(t.Key) + "=" + Uri.EscapeDataString(t.Value)));

    public static bool Exists(string identifier)
    {
        Split(identifier, out string file, out string tag);
        return tag.Length == 0 ? File.Exists(file) : ReadTags(file).ContainsKey(tag);
    }

    public static void Save<T>(T value, string identifier)
    {
        Split(identifier, out string file, out string tag);
        var tags = ReadTags(file);
        // Each value is stored as invariant-culture text on one escaped tag=value line, unlike
        // Easy Save 2's binary format. A type that Convert can't rebuild from text, such as
        // Vector3, therefore throws on Load.
        tags[tag] = Convert.ToString(value, CultureInfo.InvariantCulture);
        WriteTags(file, tags);
    }

    public static T Load<T>(string identifier)
    {
        Split(identifier, out string file, out string tag);
        var tags = ReadTags(file);
        if (!tags.TryGetValue(tag, out string value)) throw new InvalidOperationException("No data saved under " + identifier);
        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    public static void Delete(string identifier)
    {
        Split(identifier, out string file, out string tag);
        if (tag.Length == 0)
        {
            File.Delete(file);
            return;
        }
        var tags = ReadTags(file);
        if (tags.Remove(tag)) WriteTags(file, tags);
    }
}

public class ES2Writer : IDisposable
{
    readonly string file;
    readonly MemoryStream stream = new MemoryStream();
    readonly BinaryWriter writer;

    ES2Writer(string file)
    {
        this.file = ES2.PathOf(file);
        writer = new BinaryWriter(stream);
    }

    public static ES2Writer Create(string file) => new ES2Writer(file);
    public void Write(int value) => writer.Write(value);
    public void Write(string value) => writer.Write(value);
    public void Write(bool value) => writer.Write(value);
    public void Write(float value) => writer.Write(value);
    // Local position, rotation and scale.
    public void Write(Transform value)
    {
        Vector3 p = value.localPosition, s = value.localScale;
        Quaternion r = value.localRotation;
        foreach (float f in new[] { p.x, p.y, p.z, r.x, r.y, r.z, r.w, s.x, s.y, s.z }) writer.Write(f);
    }
    /// <summary>
    /// checkTags has no effect here. The buffered values replace the whole file, untagged and in
    /// write order.
    /// </summary>
    public void Save(bool checkTags)
    {
        writer.Flush();
        File.WriteAllBytes(file, stream.ToArray());
    }
    public void Dispose() => writer.Dispose();
}

public class ES2Reader : IDisposable
{
    readonly BinaryReader reader;

    ES2Reader(string file) { reader = new BinaryReader(File.OpenRead(ES2.PathOf(file))); }

    public static ES2Reader Create(string file) => new ES2Reader(file);

    // A Transform reads back as a new game object carrying the saved values.
    public T Read<T>()
    {
        Type t = typeof(T);
        if (t == typeof(int)) return (T)(object)reader.ReadInt32();
        if (t == typeof(string)) return (T)(object)reader.ReadString();
        if (t == typeof(bool)) return (T)(object)reader.ReadBoolean();
        if (t == typeof(float)) return (T)(object)reader.ReadSingle();
        if (t == typeof(Transform))
        {
            float[] f = Enumerable.Range(0, 10).Select(_ => reader.ReadSingle()).ToArray();
            Transform tr = new GameObject("ES2 Transform").transform;
            tr.localPosition = new Vector3(f[0], f[1], f[2]);
            tr.localRotation = new Quaternion(f[3], f[4], f[5], f[6]);
            tr.localScale = new Vector3(f[7], f[8], f[9]);
            return (T)(object)tr;
        }
        throw new NotSupportedException("ES2Reader can't read " + t.Name);
    }

    public void Dispose() => reader.Dispose();
}
