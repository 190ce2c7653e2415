/*
 * Holds a configuration tree of games, each with its own services and zones, and writes and reads
 * it as XML or as binary. Every class here implements ISavable with matching Save and Load pairs.
 * The root passes its Games array to the stream, and each Game passes its Services and Zones
 * arrays the same way. When reading, each array call also gets that element type's Create factory.
 * The binary form has no field names, so each Load must read fields in the exact order its Save
 * wrote them; the XML form matches child elements by field name instead.
 */
using System;
using Skill.Framework.IO;

namespace Skill.Advertisement
{
    /// <summary>
    /// Root of the tree; its only data is the Games array, and its Save and Load methods just
    /// forward that array to the stream.
    /// </summary>
    [Serializable]
    public class InterstitialData : ISavable
    {
        /// <summary>
        /// Replaced as a whole by either Load overload; an XML source with no Games element leaves
        /// whatever value was here before.
        /// </summary>
        public Game[] Games;

        #region ISavable

        /// <summary>
        /// Always reports clean and SetAsClean does nothing, so no class in this tree tracks edits;
        /// every save writes the full state.
        /// </summary>
        public bool IsDirty => false;
        public void SetAsClean()
        {

        }

        #endregion

        #region Creation

        /// <summary>
        /// Passed by callers as a factory delegate rather than called directly, so it must stay
        /// parameterless and static.
        /// </summary>
        public static InterstitialData CreateInterstitialData()
        {
            return new InterstitialData();
        }

        #endregion
        #region Xml-Save

        public void Save(XmlElement e, XmlSaveStream stream)
        {
            // The XML element name comes from nameof, so renaming the field changes the tag and
            // existing XML would no longer load into it.
            var gamesElement = stream.Create<Game>(nameof(Games), Games);
            e.AppendChild(gamesElement);
        }

        #endregion
        #region Binary-Save

        public void Save(BinarySaveStream stream)
        {
            // Binary writes only the array, with no tag; Load below reads it back as the first and
            // only value.
            stream.Write(Games);
        }

        #endregion
        #region Xml-Load

        public void Load(XmlElement e, XmlLoadStream stream)
        {
            // Walks the direct children in order and switches on their names; unknown elements are
            // skipped silently, and if Games appears twice the later one overwrites the earlier.
            for (var child = e.FirstChild; child != null; child = e.GetNextSibling(child))
            {
                switch (child.Name)
                {
                    case nameof(Games):
                        Games = stream.ReadSavableArray(child, Game.CreateGame);
                        break;
                }
            }
        }

        #endregion
        #region Binary-Load

        public void Load(BinaryLoadStream stream)
        {
            // Must stay in step with the binary Save above: one savable array, built with
            // Game.CreateGame.
            Games = stream.ReadSavableArray<Game>(Game.CreateGame);
        }

        #endregion

        #region Data Structure

        /// <summary>
        /// One game entry: two strings, two nested savable arrays and a flag, saved in the same
        /// field order in both formats.
        /// </summary>
        [Serializable]
        public class Game : ISavable
        {
            public string Name;
            public string Id;
            public Service[] Services;
            public Zone[] Zones;
            public bool UsePriorityAsChance;

            #region ISavable

            public bool IsDirty => false;
            public void SetAsClean()
            {

            }

            #endregion
            #region Creation

            public static Game CreateGame()
            {
                return new Game();
            }

            #endregion
            #region Xml-Save

            public void Save(XmlElement e, XmlSaveStream stream)
            {
                var nameElement = stream.Create(nameof(Name), Name);
                e.AppendChild(nameElement);

                var idElement = stream.Create(nameof(Id), Id);
                e.AppendChild(idElement);

                var servicesElement = stream.Create<Service>(nameof(Services), Services);
                e.AppendChild(servicesElement);

                var zonesElement = stream.Create<Zone>(nameof(Zones), Zones);
                e.AppendChild(zonesElement);

                // Written last here, but XML reading does not depend on element order, only on the
                // names.
                var usePriorityAsChanceElement = stream.Create(nameof(UsePriorityAsChance), UsePriorityAsChance);
                e.AppendChild(usePriorityAsChanceElement);
            }

            #endregion
            #region Binary-Save

            public void Save(BinarySaveStream stream)
            {
                // Binary field order is Name, Id, Services, Zones, UsePriorityAsChance; inserting
                // or reordering a field here without the same change in binary Load shifts every
                // later read.
                stream.Write(Name);
                stream.Write(Id);
                stream.Write(Services);
                stream.Write(Zones);
                stream.Write(UsePriorityAsChance);
            }

            #endregion
            #region Xml-Load

            public void Load(XmlElement e, XmlLoadStream stream)
            {
                // Same name-matched scan as the root: any field whose element is missing keeps its
                // current value, which for a new Game is the type default (null arrays, false
                // flag).
                for (var child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                {
                    switch (child.Name)
                    {
                        case nameof(Name):
                            Name = stream.ReadString(child);
                            break;
                        case nameof(Id):
                            Id = stream.ReadString(child);
                            break;
                        case nameof(Services):
                            Services = stream.ReadSavableArray(child, Service.CreateService);
                            break;
                        case nameof(Zones):
                            Zones = stream.ReadSavableArray(child, Zone.CreateZone);
                            break;
                        case nameof(UsePriorityAsChance):
                            UsePriorityAsChance = stream.ReadBoolean(child);
                            break;
                    }
                }
            }

            #endregion
            #region Binary-Load

            public void Load(BinaryLoadStream stream)
            {
                // Reads in exactly the order Save wrote, so data written before a field was added
                // will not line up with this reader.
                Name = stream.ReadString();
                Id = stream.ReadString();
                Services = stream.ReadSavableArray<Service>(Service.CreateService);
                Zones = stream.ReadSavableArray<Zone>(Zone.CreateZone);
                UsePriorityAsChance = stream.ReadBoolean();
            }

            #endregion
        }

        /// <summary>
        /// One service within a game, with a name, an integer Priority and a caching flag.
        /// </summary>
        [Serializable]
        public class Service : ISavable
        {
            public string Name;
            public int Priority;
            /// <summary>
            /// Starts as true, so XML without a CacheEnable element yields true; the binary Load
            /// always overwrites it with the stored value.
            /// </summary>
            public bool CacheEnable = true;

            #region ISavable

            public bool IsDirty => false;
            public void SetAsClean()
            {

            }

            #endregion
            #region Creation

            public static Service CreateService()
            {
                return new Service();
            }

            #endregion
            #region Xml-Save

            public void Save(XmlElement e, XmlSaveStream stream)
            {
                var nameElement = stream.Create(nameof(Name), Name);
                e.AppendChild(nameElement);

                var priorityElement = stream.Create(nameof(Priority), Priority);
                e.AppendChild(priorityElement);

                var cacheEnableElement = stream.Create(nameof(CacheEnable), CacheEnable);
                e.AppendChild(cacheEnableElement);
            }

            #endregion
            #region Binary-Save

            public void Save(BinarySaveStream stream)
            {
                // Binary order is Name, Priority, CacheEnable, mirrored by the binary Load below.
                stream.Write(Name);
                stream.Write(Priority);
                stream.Write(CacheEnable);
            }

            #endregion
            #region Xml-Load

            public void Load(XmlElement e, XmlLoadStream stream)
            {
                // Priority is read as an int and CacheEnable as a boolean; an absent Priority
                // element leaves it at 0 on a fresh instance.
                for (var child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                {
                    switch (child.Name)
                    {
                        case nameof(Name):
                            Name = stream.ReadString(child);
                            break;
                        case nameof(Priority):
                            Priority = stream.ReadInt(child);
                            break;
                        case nameof(CacheEnable):
                            CacheEnable = stream.ReadBoolean(child);
                            break;
                    }
                }
            }

            #endregion
            #region Binary-Load

            public void Load(BinaryLoadStream stream)
            {
                // Order must match the binary Save: string, int, boolean.
                Name = stream.ReadString();
                Priority = stream.ReadInt();
                CacheEnable = stream.ReadBoolean();
            }

            #endregion
        }

        /// <summary>
        /// One zone within a game, with a name, an integer MaxDaily and an enable flag that
        /// defaults to false.
        /// </summary>
        [Serializable]
        public class Zone : ISavable
        {
            public string Name;
            public int MaxDaily;
            public bool IsEnable;

            #region ISavable

            public bool IsDirty => false;
            public void SetAsClean()
            {

            }

            #endregion
            #region Creation

            public static Zone CreateZone()
            {
                return new Zone();
            }

            #endregion
            #region Xml-Save

            public void Save(XmlElement e, XmlSaveStream stream)
            {
                var nameElement = stream.Create(nameof(Name), Name);
                e.AppendChild(nameElement);

                var maxDailyElement = stream.Create(nameof(MaxDaily), MaxDaily);
                e.AppendChild(maxDailyElement);

                var isEnableElement = stream.Create(nameof(IsEnable), IsEnable);
                e.AppendChild(isEnableElement);
            }

            #endregion
            #region Binary-Save

            /// <summary>
            /// Binary order is Name, MaxDaily, IsEnable; the binary Load reads the same three
            /// values in this sequence.
            /// </summary>
            public void Save(BinarySaveStream stream)
            {
                stream.Write(Name);
                stream.Write(MaxDaily);
                stream.Write(IsEnable);
            }

            #endregion
            #region Xml-Load

            public void Load(XmlElement e, XmlLoadStream stream)
            {
                // Missing elements leave fields untouched, so a fresh Zone read from XML with no
                // IsEnable element stays disabled.
                for (var child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                {
                    switch (child.Name)
                    {
                        case nameof(Name):
                            Name = stream.ReadString(child);
                            break;
                        case nameof(MaxDaily):
                            MaxDaily = stream.ReadInt(child);
                            break;
                        case nameof(IsEnable):
                            IsEnable = stream.ReadBoolean(child);
                            break;
                    }
                }
            }

            #endregion
            #region Binary-Load

            public void Load(BinaryLoadStream stream)
            {
                // Reads string, int, boolean to mirror the binary Save; any change here needs the
                // same change there.
                Name = stream.ReadString();
                MaxDaily = stream.ReadInt();
                IsEnable = stream.ReadBoolean();
            }

            #endregion
        }

        #endregion
    }
}
