/*
 * Turns a reply of transfer statistics into a read-only snapshot. The constructor reads every
 * value once through the Singleton getters, so missing elements become 0 or an empty string, and
 * newer server values need a new Stats. Several getters rescale the stored raw numbers on each
 * read while the fields keep the reply's values. Scrape_Result does the same for seed and non-seed
 * counts.
 */
using System;
using System.IO;

namespace AzureusEngine.AzCommunication
{
    public class Stats : Singleton
    {
        private double _availabilty;
        private string _status_localised;
        private double _share_ratio;
        private double _health;
        private double _Perc_comp;
        private double _Downloaded_Size;
        private double _Downloaded_avg;
        private string _ETA;
        private string _Status;
        private double _Upload_avg;
        private double _Uploaded;

        public double Availabilty
        {
            get
            {
                return _availabilty;
            }
        }

        public string Status_Localised
        {
            get
            {
                return _status_localised;
            }
        }

        /// <summary>
        /// The raw ratio is in thousandths, divided here by 1000: a raw 1500 is returned as 1.5.
        /// </summary>
        public double Share_Ratio
        {
            get
            {
                return _share_ratio / 1000f;
            }
        }

        /// <summary>
        /// Multiplies the raw value by 100, so a raw 0.75 reads as 75.
        /// </summary>
        public double Health
        {
            get
            {
                return _health * 100f;
            }
        }

        /// <summary>
        /// Divides the raw value by 10: a raw 455 reads as 45.5, and 1000 as 100.
        /// </summary>
        public double Completed
        {
            get
            {
                return _Perc_comp / 10f;
            }
        }
        /// <summary>
        /// 1 &lt;&lt; 20 is 1048576, so a raw 3145728 reads as 3.0; the division is done in double,
        /// which keeps fractions.
        /// </summary>
        public double Downloaded
        {
            get
            {
                return _Downloaded_Size / (1 << 20); // convert to megabytes
            }
        }

        /// <summary>
        /// Returned as parsed, with no unit conversion, unlike Downloaded.
        /// </summary>
        public double DownloadAverage
        {
            get
            {
                return _Downloaded_avg;
            }
        }

        public string ETA
        {
            get
            {
                return _ETA;
            }
        }

        public string Status
        {
            get
            {
                return _Status;
            }
        }

        public double UploadAverage
        {
            get
            {
                return _Upload_avg;
            }
        }

        public double Uploaded
        {
            get
            {
                return _Uploaded / (1 << 20); //Convert to MB
            }
        }



        /// <summary>
        /// Each field uses its own XPath over the whole document, so if the reply has several
        /// elements of one name, the first wins.
        /// </summary>
        internal Stats(Stream stream)
            : base(stream)
        {
            _availabilty = GetDoubleValue(@"//availability");
            _status_localised = GetStringValue(@"//status_localised");
            _share_ratio = GetDoubleValue(@"//share_ratio");
            _health = GetDoubleValue(@"//health");
            _Perc_comp = GetDoubleValue(@"//completed");
            _Downloaded_avg = GetDoubleValue(@"//download_average");
            _Downloaded_Size = GetDoubleValue(@"//downloaded");
            _ETA = GetStringValue(@"//eta");
            _Status = GetStringValue(@"//status");
            _Upload_avg = GetDoubleValue(@"//upload_average");
            _Uploaded = GetDoubleValue(@"//uploaded");
        }

    }

    class announce_result
    {

    }

    /// <summary>
    /// Parses a reply holding seed and non-seed counts; Seeders and Leechers return them unscaled.
    /// </summary>
    public class Scrape_Result : Singleton
    {
        private int _non_seed_count;
        private int _seed_count;

        public int Seeders
        {
            get
            {
                return _seed_count;
            }
        }

        public int Leechers
        {
            get
            {
                return _non_seed_count;
            }
        }

        internal Scrape_Result(Stream stream)
            : base(stream)
        {
            // GetIntValue gives 0 for a missing count element.
            _non_seed_count = GetIntValue(@"//non_seed_count");
            _seed_count = GetIntValue(@"//seed_count");
        }
    }
}
