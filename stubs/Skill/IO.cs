// Small working replacement for the maker's framework (Skill.Framework.IO): written from its callers in this repository.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// An object that writes itself to and reads itself from the XML and binary streams.
    /// </summary>
    public interface ISavable
    {
        bool IsDirty { get; }
        void SetAsClean();
        void Save(XmlElement e, XmlSaveStream stream);
        void Save(BinarySaveStream stream);
        void Load(XmlElement e, XmlLoadStream stream);
        void Load(BinaryLoadStream stream);
    }

    /// <summary>
    /// One element of an XML document.
    /// </summary>
    public class XmlElement
    {
        private const string NullAttribute = "Null";

        private readonly XElement _Node;

        public XmlElement(string name)
        {
            _Node = new XElement(name);
        }

        private XmlElement(XElement node)
        {
            _Node = node;
        }

        private static XmlElement Wrap(XElement node)
        {
            return node == null ? null : new XmlElement(node);
        }

        public string Name { get { return _Node.Name.LocalName; } }

        public XmlElement FirstChild
        {
            get
            {
                foreach (XElement child in _Node.Elements())
                    return new XmlElement(child);
                return null;
            }
        }

        /// <summary>The element after that child, or null at the end.</summary>
        public XmlElement GetNextSibling(XmlElement child)
        {
            if (child == null)
                return null;
            foreach (XElement next in child._Node.ElementsAfterSelf())
                return new XmlElement(next);
            return null;
        }

        public void AppendChild(XmlElement child)
        {
            if (child._Node.Parent != null)
                child._Node.Remove();
            _Node.Add(child._Node);
        }

        /// <summary>The element and its children as XML text.</summary>
        public string OuterXml { get { return _Node.ToString(); } }

        public static XmlElement Parse(string xml)
        {
            return Wrap(XElement.Parse(xml, LoadOptions.PreserveWhitespace));
        }

        internal string Value
        {
            get { return _Node.Value; }
            set { _Node.Value = value; }
        }

        internal bool IsNull
        {
            get { return (string)_Node.Attribute(NullAttribute) == "true"; }
            set { _Node.SetAttributeValue(NullAttribute, value ? "true" : null); }
        }
    }

    /// <summary>
    /// Makes elements holding values; an element that holds null is marked Null="true".
    /// </summary>
    public class XmlSaveStream
    {
        private static string Format(float value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        public XmlElement Create(string name, int value)
        {
            return new XmlElement(name) { Value = value.ToString(CultureInfo.InvariantCulture) };
        }

        public XmlElement Create(string name, bool value)
        {
            return new XmlElement(name) { Value = value ? "true" : "false" };
        }

        public XmlElement Create(string name, string value)
        {
            if (value == null)
                return new XmlElement(name) { IsNull = true };
            return new XmlElement(name) { Value = value };
        }

        /// <summary>The numbers separated by spaces.</summary>
        public XmlElement Create(string name, int[] values)
        {
            if (values == null)
                return new XmlElement(name) { IsNull = true };
            var parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
                parts[i] = values[i].ToString(CultureInfo.InvariantCulture);
            return new XmlElement(name) { Value = string.Join(" ", parts) };
        }

        public XmlElement Create(string name, Vector3 value)
        {
            return new XmlElement(name) { Value = Format(value.x) + " " + Format(value.y) + " " + Format(value.z) };
        }

        public XmlElement Create(string name, Quaternion value)
        {
            return new XmlElement(name) { Value = Format(value.x) + " " + Format(value.y) + " " + Format(value.z) + " " + Format(value.w) };
        }

        /// <summary>An element the savable fills with its own children.</summary>
        public XmlElement Create<T>(string name, T savable) where T : ISavable
        {
            var e = new XmlElement(name);
            if (savable == null)
                e.IsNull = true;
            else
                savable.Save(e, this);
            return e;
        }

        /// <summary>An element with one Item child per savable.</summary>
        public XmlElement Create<T>(string name, T[] savables) where T : ISavable
        {
            var e = new XmlElement(name);
            if (savables == null)
            {
                e.IsNull = true;
                return e;
            }
            for (int i = 0; i < savables.Length; i++)
                e.AppendChild(Create<T>("Item", savables[i]));
            return e;
        }
    }

    /// <summary>
    /// Reads the values the XmlSaveStream wrote. A malformed number throws FormatException.
    /// </summary>
    public class XmlLoadStream
    {
        private static float[] ReadFloats(XmlElement e, int count)
        {
            string[] parts = e.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != count)
                throw new FormatException(string.Format("{0}: {1} numbers expected.", e.Name, count));
            var values = new float[count];
            for (int i = 0; i < count; i++)
                values[i] = float.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
            return values;
        }

        public int ReadInt(XmlElement e)
        {
            return int.Parse(e.Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public bool ReadBoolean(XmlElement e)
        {
            return bool.Parse(e.Value.Trim());
        }

        public string ReadString(XmlElement e)
        {
            return e.IsNull ? null : e.Value;
        }

        public int[] ReadIntArray(XmlElement e)
        {
            if (e.IsNull)
                return null;
            string[] parts = e.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var values = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                values[i] = int.Parse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture);
            return values;
        }

        public Vector3 ReadVector3(XmlElement e)
        {
            float[] v = ReadFloats(e, 3);
            return new Vector3(v[0], v[1], v[2]);
        }

        public Quaternion ReadQuaternion(XmlElement e)
        {
            float[] v = ReadFloats(e, 4);
            return new Quaternion(v[0], v[1], v[2], v[3]);
        }

        /// <summary>A new object from the factory, loaded from the element.</summary>
        public T ReadSavable<T>(XmlElement e, Func<T> factory) where T : ISavable
        {
            if (e.IsNull)
                return default(T);
            T item = factory();
            item.Load(e, this);
            return item;
        }

        public T[] ReadSavableArray<T>(XmlElement e, Func<T> factory) where T : ISavable
        {
            if (e.IsNull)
                return null;
            int count = 0;
            for (XmlElement x = e.FirstChild; x != null; x = e.GetNextSibling(x))
                count++;
            var items = new T[count];
            int i = 0;
            for (XmlElement x = e.FirstChild; x != null; x = e.GetNextSibling(x))
                items[i++] = ReadSavable<T>(x, factory);
            return items;
        }
    }

    /// <summary>
    /// Writes values with no names, in order: BinaryLoadStream must read them in the same order.
    /// </summary>
    public class BinarySaveStream
    {
        private readonly MemoryStream _Stream = new MemoryStream();
        private readonly BinaryWriter _Writer;

        /// <summary>Writes into memory; ToArray gives the bytes.</summary>
        public BinarySaveStream()
        {
            _Writer = new BinaryWriter(_Stream, Encoding.UTF8, true);
        }

        /// <summary>The bytes written so far.</summary>
        public byte[] ToArray()
        {
            _Writer.Flush();
            return _Stream.ToArray();
        }

        public void Write(int value) { _Writer.Write(value); }

        public void Write(bool value) { _Writer.Write(value); }

        public void Write(string value)
        {
            _Writer.Write(value != null);
            if (value != null)
                _Writer.Write(value);
        }

        /// <summary>The length (-1 for null), then the values.</summary>
        public void Write(int[] values)
        {
            _Writer.Write(values == null ? -1 : values.Length);
            if (values != null)
                foreach (int v in values)
                    _Writer.Write(v);
        }

        public void Write(Vector3 value)
        {
            _Writer.Write(value.x);
            _Writer.Write(value.y);
            _Writer.Write(value.z);
        }

        public void Write(Quaternion value)
        {
            _Writer.Write(value.x);
            _Writer.Write(value.y);
            _Writer.Write(value.z);
            _Writer.Write(value.w);
        }

        /// <summary>Whether it is there, then what the savable writes.</summary>
        public void Write<T>(T savable) where T : ISavable
        {
            _Writer.Write(savable != null);
            if (savable != null)
                savable.Save(this);
        }

        public void Write<T>(T[] savables) where T : ISavable
        {
            _Writer.Write(savables == null ? -1 : savables.Length);
            if (savables != null)
                foreach (T s in savables)
                    Write<T>(s);
        }
    }

    /// <summary>
    /// Reads what a BinarySaveStream wrote, in the same order.
    /// </summary>
    public class BinaryLoadStream
    {
        private readonly BinaryReader _Reader;

        public BinaryLoadStream(byte[] data)
        {
            _Reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
        }

        public int ReadInt() { return _Reader.ReadInt32(); }

        public bool ReadBoolean() { return _Reader.ReadBoolean(); }

        public string ReadString()
        {
            return _Reader.ReadBoolean() ? _Reader.ReadString() : null;
        }

        public int[] ReadIntArray()
        {
            int length = _Reader.ReadInt32();
            if (length < 0)
                return null;
            var values = new int[length];
            for (int i = 0; i < length; i++)
                values[i] = _Reader.ReadInt32();
            return values;
        }

        public Vector3 ReadVector3()
        {
            return new Vector3(_Reader.ReadSingle(), _Reader.ReadSingle(), _Reader.ReadSingle());
        }

        public Quaternion ReadQuaternion()
        {
            return new Quaternion(_Reader.ReadSingle(), _Reader.ReadSingle(), _Reader.ReadSingle(), _Reader.ReadSingle());
        }

        public T ReadSavable<T>(Func<T> factory) where T : ISavable
        {
            if (!_Reader.ReadBoolean())
                return default(T);
            T item = factory();
            item.Load(this);
            return item;
        }

        public T[] ReadSavableArray<T>(Func<T> factory) where T : ISavable
        {
            int length = _Reader.ReadInt32();
            if (length < 0)
                return null;
            var items = new T[length];
            for (int i = 0; i < length; i++)
                items[i] = ReadSavable<T>(factory);
            return items;
        }
    }

    /// <summary>
    /// Keeps a savable as XML text, stored plain, in the player prefs; the password is not used (the
    /// callers pass null). Saving the prefs is the caller's job.
    /// </summary>
    public static class PCSaveGame
    {
        private const string RootName = "SaveData";

        public static void SaveXmlToPlayerPrefs(ISavable savable, string key, string password)
        {
            string xml = new XmlSaveStream().Create<ISavable>(RootName, savable).OuterXml;
            PlayerPrefs.SetString(key, xml);
        }

        /// <summary>
        /// Loads the savable from the key; false (the savable left as it is) when the key is
        /// missing or its text cannot be read.
        /// </summary>
        public static bool LoadXmlFromPlayerPrefs(ISavable savable, string key, string password)
        {
            if (savable == null || !PlayerPrefs.HasKey(key))
                return false;
            string text = PlayerPrefs.GetString(key);
            XmlElement root;
            try
            {
                root = XmlElement.Parse(text);
            }
            catch (Exception e) when (e is FormatException || e is XmlException)
            {
                Debug.LogError(string.Format("PCSaveGame: {0} cannot be read: {1}", key, e.Message));
                return false;
            }
            if (root.IsNull)
                return false;
            savable.Load(root, new XmlLoadStream());
            return true;
        }
    }
}
