/*
 * Keeps one shared table of snap-in descriptions, built by scanning this assembly. InitPhase1
 * clears and refills the table, creating a throwaway instance of each qualifying type to read its
 * Description. CreateSnapIn later builds fresh instances by full type name, and CompanyOf reads a
 * type's CompanyInfo attribute for display.
 */
using System;
using System.Collections.Generic;
using Base;

namespace DF
{
    /// <summary>
    /// The snap-ins of the program: its public classes that implement IEMGSnapIn and have a
    /// parameterless constructor, keyed by type.
    /// </summary>
    public class PlugInManager : IOwnedBySequencer
    {
        private static PlugInManager sInstance = new PlugInManager();
        private Dictionary<Type, SnapInDescription> mSnapIns = new Dictionary<Type, SnapInDescription>();

        public static PlugInManager Get()
        {
            return sInstance;
        }

        public Dictionary<Type, SnapInDescription> SnapIns
        {
            get { return mSnapIns; }
        }

        public void InitPhase1(SequencerBase seq)
        {
            mSnapIns.Clear();
            foreach (Type type in typeof(PlugInManager).Assembly.GetTypes())
            {
                if (type.IsPublic && !type.IsAbstract && typeof(IEMGSnapIn).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    // An instance exists here only so its Description can be read. It is disposed
                    // at once, so the table holds descriptions, not live snap-ins.
                    IEMGSnapIn snapIn = (IEMGSnapIn)Activator.CreateInstance(type);
                    mSnapIns[type] = snapIn.Description;
                    ((IDisposable)snapIn).Dispose();
                }
            }
        }

        public void InitPhase2()
        {
        }

        public void InitPhase3()
        {
        }

        public static string CompanyOf(Type inType)
        {
            CompanyInfoAttribute info = (CompanyInfoAttribute)Attribute.GetCustomAttribute(inType, typeof(CompanyInfoAttribute));
            // A type without the attribute shows an empty company.
            return info == null ? "" : info.Name;
        }

        public DFFilterBase CreateSnapIn(string inTypeName)
        {
            // This is a linear search by full name over the registered types. A name not
            // registered by the last InitPhase1 throws ArgumentException.
            foreach (Type type in mSnapIns.Keys)
            {
                if (type.FullName == inTypeName)
                {
                    return (DFFilterBase)Activator.CreateInstance(type);
                }
            }
            throw new ArgumentException("No snap-in " + inTypeName);
        }
    }
}
