/*
 * Stand-in for the CAD host's NXOpen API (namespace NXOpen), not the host itself: only the members
 * that src/ calls. The listing window writes to standard output and the log file to standard
 * error. A part file is plain text with one object a line: its name, optionally followed by '|'
 * and a status word; an object is alive when the word is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NXOpen.Validate;

namespace NXOpen
{
    public enum Tag : uint
    {
        Null = 0
    }

    public class TaggedObject
    {
        public Tag Tag { get; internal set; }
    }

    public class NXObject : TaggedObject
    {
        public string Name { get; internal set; } = "";
        internal bool Alive = true;
    }

    public class Part : NXObject
    {
        internal List<NXObject> Objects = new List<NXObject>();
    }

    public struct Point3d
    {
        public double X, Y, Z;

        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public struct Vector3d
    {
        public double X, Y, Z;

        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public class NXException : Exception
    {
        public NXException(string message) : base(message)
        {
        }

        public static NXException Create(int errorCode)
        {
            return new NXException(string.Format("NX error {0}.", errorCode));
        }
    }

    public class Validation
    {
        public enum Result
        {
            Passed,
            InformationalMessage,
            Warning,
            Error,
            Unknown,
            Skipped
        }
    }

    public class Session
    {
        public enum LibraryUnloadOption
        {
            Immediately,
            Explicitly,
            AtTermination
        }

        private static readonly Session theSession = new Session();
        private readonly Dictionary<Tag, TaggedObject> objects = new Dictionary<Tag, TaggedObject>();

        public static Session GetSession()
        {
            return theSession;
        }

        public ValidationManager ValidationManager { get; } = new ValidationManager();
        public ListingWindow ListingWindow { get; } = new ListingWindow();
        public LogFile LogFile { get; } = new LogFile();
        public PartCollection Parts { get; } = new PartCollection();

        /// <summary>
        /// Gives the object the next tag of the session.
        /// </summary>
        internal void AddObject(TaggedObject obj)
        {
            obj.Tag = (Tag)(objects.Count + 1);
            objects.Add(obj.Tag, obj);
        }

        internal TaggedObject GetObject(Tag tag)
        {
            TaggedObject obj;
            objects.TryGetValue(tag, out obj);
            return obj;
        }

        /// <summary>
        /// Reads a Windows path relative to the current folder: D:\logs is D/logs.
        /// </summary>
        internal static string LocalPath(string path)
        {
            if (path.Length > 1 && path[1] == ':')
            {
                path = path.Substring(0, 1) + path.Substring(2);
            }
            return path.Replace('\\', '/');
        }
    }

    public class ListingWindow
    {
        public bool IsOpen { get; private set; }

        public void Open()
        {
            IsOpen = true;
        }

        public void WriteLine(string text)
        {
            Console.Out.WriteLine(text);
        }
    }

    public class LogFile
    {
        public void WriteLine(string text)
        {
            Console.Error.WriteLine(text);
        }
    }

    public enum DisplayPartOption
    {
        ReplaceExisting
    }

    public class PartLoadStatus : IDisposable
    {
        /// <summary>
        /// A plain text part has no components, so none is left unloaded.
        /// </summary>
        public int NumberUnloadedParts
        {
            get { return 0; }
        }

        public int GetStatus(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        public void Dispose()
        {
        }
    }

    public class PartCollection
    {
        public Part Work { get; internal set; }

        public Part OpenActiveDisplay(string path, DisplayPartOption option, out PartLoadStatus status)
        {
            Work = Open(path);
            status = new PartLoadStatus();
            return Work;
        }

        internal Part Open(string path)
        {
            string file = Session.LocalPath(path);
            if (!File.Exists(file))
            {
                throw new NXException(string.Format("File not found: {0}", path));
            }
            Session session = Session.GetSession();
            Part part = new Part { Name = path };
            session.AddObject(part);
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim() == "")
                {
                    continue;
                }
                string[] fields = line.Split('|');
                string status = fields.Length > 1 ? fields[1].Trim() : "";
                NXObject obj = new NXObject { Name = fields[0].Trim(), Alive = status == "" };
                session.AddObject(obj);
                part.Objects.Add(obj);
            }
            return part;
        }
    }
}
