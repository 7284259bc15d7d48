/*
 * Base data object that holds an integer id, a placeholder string for missing values and a flag
 * set by the Id setter; subclasses override FromString to parse their own input.
 */
using System;

namespace ZedData
{
    [Serializable]
    public class ZedDataObject : IZedDataObject
    {
        private const string NO_DATA = "-";

        private int id;
        private bool isInitialized = false;
        private string noData = null;

        public string NoData
        {
            get
            {
                // Returns the dash constant while no custom placeholder is stored, so setting null
                // restores it.
                return noData == null ? NO_DATA : noData;
            }
            set
            {
                noData = value;
            }
        }

        public ZedDataObject()
        {
        }

        /// <summary>
        /// Unlike the Id setter, this leaves IsInitialized unchanged.
        /// </summary>
        public void Init(int id)
        {

            this.id = id;
        }

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                isInitialized = true;
            }
        }

        public bool IsInitialized
        {
            get
            {
                return isInitialized;
            }
        }

        public bool IsNew
        {
            get
            {
                // An id of zero counts as new, whatever IsInitialized says.
                return id == 0;
            }
        }

        public virtual void FromString(string input)
        {
            throw new ZedException("There is no default FromString: please override this method if you're planning to use it!");
        }
    }
}
