/*
 * Stand-in for the CAD host's NXOpen API (namespaces NXOpen.UF and NXOpen.Utilities), not the
 * host itself: only the members that src/ calls. Objects are looked up in the session's work
 * part; the status line is written to standard error.
 */
using System;
using System.Collections.Generic;

namespace NXOpen.UF
{
    public static class UFConstants
    {
        public const int UF_OBJ_DELETED = 0;
        public const int UF_OBJ_ALIVE = 1;
    }

    public class UFSession
    {
        private static readonly UFSession theUFSession = new UFSession();

        public static UFSession GetUFSession()
        {
            return theUFSession;
        }

        public UFObj Obj { get; } = new UFObj();
        public UFUi Ui { get; } = new UFUi();
    }

    public class UFObj
    {
        /// <summary>
        /// Gives the next object of the work part after tag that has the name, or Tag.Null after
        /// the last one.
        /// </summary>
        public void CycleByName(string name, ref Tag tag)
        {
            List<NXObject> objects = Session.GetSession().Parts.Work.Objects;
            Tag previous = tag;
            int start = previous == Tag.Null ? 0 : objects.FindIndex(obj => obj.Tag == previous) + 1;
            tag = Tag.Null;
            for (int i = start; i < objects.Count; i++)
            {
                if (objects[i].Name == name)
                {
                    tag = objects[i].Tag;
                    return;
                }
            }
        }

        public int AskStatus(Tag tag)
        {
            NXObject obj = Session.GetSession().GetObject(tag) as NXObject;
            return obj != null && obj.Alive ? UFConstants.UF_OBJ_ALIVE : UFConstants.UF_OBJ_DELETED;
        }
    }

    public class UFUi
    {
        public void SetStatus(string message)
        {
            Console.Error.WriteLine("Status: " + message);
        }
    }
}

namespace NXOpen.Utilities
{
    public static class NXObjectManager
    {
        public static TaggedObject Get(Tag tag)
        {
            return Session.GetSession().GetObject(tag);
        }
    }
}
