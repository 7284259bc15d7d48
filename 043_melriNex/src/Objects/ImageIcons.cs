/*
 * Builds file paths to icon images in a Resources folder beside the executing assembly. Each
 * property works out the folder from the assembly location again on every read and appends a fixed
 * file name. Nothing is cached, and no check is made that the file exists, so a missing or renamed
 * image only shows up when the path is used.
 */
using System;

namespace melriNex.Objects
{
    public static class ImageIcons
    {
        /// <summary>
        /// The folder of the executing assembly.
        /// </summary>
        private static string Directory
        {
            get
            {
                string directoryPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                return System.IO.Path.GetDirectoryName(directoryPath);
            }
        }

        public static string PlusIcon
        {
            // Paths are joined with a literal backslash rather than Path.Combine, so they use
            // Windows separators.
            get { return Directory + "\\Resources\\plus.png"; }
        }

        public static string MinusIcon
        {
            get { return Directory + "\\Resources\\minus.png"; }
        }

        public static string LeftIcon
        {
            get { return Directory + "\\Resources\\left-arrow.png"; }
        }

        public static string RightIcon
        {
            get { return Directory + "\\Resources\\right-arrow.png"; }
        }

        public static string UpIcon
        {
            get { return Directory + "\\Resources\\up-arrow.png"; }
        }

        public static string DownIcon
        {
            get { return Directory + "\\Resources\\down-arrow.png"; }
        }

        /// <summary>
        /// Each disabled icon is a separate image file, and its name here must match the file in
        /// Resources exactly.
        /// </summary>
        public static string PlusDisabledIcon
        {
            get { return Directory + "\\Resources\\plus-arrow-disabled.png"; }
        }

        public static string MinusDisabledIcon
        {
            get { return Directory + "\\Resources\\minus-arrow-disabled.png"; }
        }

        public static string LeftDisabledIcon
        {
            get { return Directory + "\\Resources\\left-arrow-disabled.png"; }
        }

        public static string RightDisabledIcon
        {
            get { return Directory + "\\Resources\\right-arrow-disabled.png"; }
        }

        public static string UpDisabledIcon
        {
            get { return Directory + "\\Resources\\up-arrow-disabled.png"; }
        }

        public static string DownDisabledIcon
        {
            get { return Directory + "\\Resources\\down-arrow-disabled.png"; }
        }

        public static string ViewIcon
        {
            get { return Directory + "\\Resources\\view.png"; }
        }

        public static string EditIcon
        {
            get { return Directory + "\\Resources\\edit.png"; }
        }

        public static string HelpIcon
        {
            // The help icon is the only bitmap; all the other icons are PNG files.
            get { return Directory + "\\Resources\\help.bmp"; }
        }

    }
}
