using System;
using System.Drawing;

namespace Base
{
    /// <summary>
    /// A block that the plug-in manager finds and the user can put into a filter stack.
    /// </summary>
    public interface IEMGSnapIn
    {
        SnapInDescription Description { get; }
    }

    /// <summary>
    /// Names a snap-in: Name and DisplayName are the short name, LongName the long one.
    /// </summary>
    public class SnapInDescription
    {
        private string mName;
        private string mLongName;
        private int mVersion;
        private Image mIcon;

        public SnapInDescription(string inName, string inLongName)
            : this(inName, inLongName, 1)
        {
        }

        public SnapInDescription(string inName, string inLongName, int inVersion)
        {
            mName = inName;
            mLongName = inLongName;
            mVersion = inVersion;
        }

        public string Name
        {
            get { return mName; }
        }

        public string DisplayName
        {
            get { return mName; }
        }

        public string LongName
        {
            get { return mLongName; }
        }

        public int Version
        {
            get { return mVersion; }
        }

        public Image Icon
        {
            get { return mIcon; }
            set { mIcon = value; }
        }
    }

    /// <summary>
    /// The company that makes a snap-in, shown beside it in the snap-in list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CompanyInfoAttribute : Attribute
    {
        private string mName;
        private string mUrl;

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public string Url
        {
            get { return mUrl; }
            set { mUrl = value; }
        }
    }
}
