/*
 * Holds splash screen settings as plain properties over private fields, with no validation or
 * behaviour of its own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace melreTro
{
    public class v33SplashScreen
    {
        /// <summary>
        /// Both strings start empty, not null, so they are usable before any setter runs.
        /// </summary>
        private string addOnName = String.Empty;
        private string waitMessage = string.Empty;
        /// <summary>
        /// Until set, the image is null, the flag false and the size mode
        /// PictureBoxSizeMode.Normal.
        /// </summary>
        private Image companyImage;
        private bool useSplashScreen;
        private PictureBoxSizeMode sizeMode;

        public string AddOnName
        {
            get { return addOnName; }
            set { addOnName = value; }
        }

        public string WaitMessage
        {
            get { return waitMessage;  }
            set { waitMessage = value; }
        }

        public Image CompanyImage
        {
            get { return companyImage; }
            set { companyImage = value; }
        }

        public bool UseSplashScreen
        {
            get { return useSplashScreen; }
            set { useSplashScreen = value; }
        }

        public PictureBoxSizeMode SizeMode
        {
            get { return sizeMode; }
            set { sizeMode = value; }
        }
    }
}
