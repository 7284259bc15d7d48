/*
 * Holds the CSV parsing options of one template, each with the default that applies when the
 * template XML omits it. CsvTemplateDef.GetConfig copies most of them into a CsvHelper
 * CsvConfiguration, while the loader reads DateFormatString itself when it parses transaction
 * dates.
 */
using System;

using CsvHelper.Configuration;

namespace B1ExpensePortal.BLL.CCImport
{
    public class CsvTemplateConfig
    {
        /// <summary>
        /// When true, lines that start with CommentCharacter are dropped by CsvHelper before any
        /// record reaches the loader.
        /// </summary>
        private bool _allowComments = true;
        public bool AllowComments
        {
            get
            {
                return _allowComments;
            }
            set
            {
                _allowComments = value;
            }
        }

        private char _commentCharacter = '#';
        public char CommentCharacter
        {
            get
            {
                return _commentCharacter;
            }
            set
            {
                _commentCharacter = value;
            }
        }

        /// <summary>
        /// A string rather than a char, so the CsvHelper delimiter can be more than one character.
        /// </summary>
        private string _delimiter = ",";
        public string Delimiter
        {
            get
            {
                return _delimiter;
            }
            set
            {
                _delimiter = value;
            }
        }
        /// <summary>
        /// Kept in the template XML, but GetConfig builds no CsvHelper setting from it.
        /// </summary>
        private bool _hasExcelSeparator = false;
        public bool HasExcelSeparator
        {
            get
            {
                return _hasExcelSeparator;
            }
            set
            {
                _hasExcelSeparator = value;
            }
        }
        /// <summary>
        /// When true, the loader reads and discards the first record, then numbers the data lines
        /// from 0.
        /// </summary>
        private bool _hasHeaderRecord = true;
        public bool HasHeaderRecord
        {
            get
            {
                return _hasHeaderRecord;
            }
            set
            {
                _hasHeaderRecord = value;
            }
        }
        private bool _ignoreBlankLines = true;
        public bool IgnoreBlankLines
        {
            get
            {
                return _ignoreBlankLines;
            }
            set
            {
                _ignoreBlankLines = value;
            }
        }
        private bool _ignoreHeaderWhiteSpace = false;
        public bool IgnoreHeaderWhiteSpace
        {
            get
            {
                return _ignoreHeaderWhiteSpace;
            }
            set
            {
                _ignoreHeaderWhiteSpace = value;
            }
        }
        /// <summary>
        /// True switches CsvHelper to NoEscape mode, where quote characters are plain text and a
        /// delimiter inside quotes still splits the field; false uses RFC4180 quoting.
        /// </summary>
        private bool _ignoreQuotes = false;
        public bool IgnoreQuotes
        {
            get
            {
                return _ignoreQuotes;
            }
            set
            {
                _ignoreQuotes = value;
            }
        }
        private bool _isHeaderCaseSensitive = true;
        public bool IsHeaderCaseSensitive
        {
            get
            {
                return _isHeaderCaseSensitive;
            }
            set
            {
                _isHeaderCaseSensitive = value;
            }
        }
        private char _quote = '"';
        public char Quote
        {
            get
            {
                return _quote;
            }
            set
            {
                _quote = value;
            }
        }
        /// <summary>
        /// When true, a record whose fields are all null or empty is skipped inside CsvHelper's
        /// Read, so it gets no LineResult and is not counted as a line in the file.
        /// </summary>
        private bool _skipEmptyRecords = true;
        public bool SkipEmptyRecords
        {
            get
            {
                return _skipEmptyRecords;
            }
            set
            {
                _skipEmptyRecords = value;
            }
        }
        /// <summary>
        /// Maps to TrimOptions.Trim, which strips whitespace around each field before conversion,
        /// so " 12.50 " parses as an amount.
        /// </summary>
        private bool _trimFields = false;
        public bool TrimFields
        {
            get
            {
                return _trimFields;
            }
            set
            {
                _trimFields = value;
            }
        }
        private bool _trimHeaders = false;
        public bool TrimHeaders
        {
            get
            {
                return _trimHeaders;
            }
            set
            {
                _trimHeaders = value;
            }
        }

        /// <summary>
        /// With the default "d" and the invariant culture in ParseExact, dates must follow the
        /// MM/dd/yyyy short date pattern. A field that carries a time part or uses another order
        /// makes its line fail.
        /// </summary>
        private string _dateFormatString = "d";
        /// <summary>
        /// The format of any DateTime field in the CSV.  This is fed into the DateTime.ParseExact... method
        /// which is then converted to the proper B1 date format before being stored in B1.
        /// </summary>
        public string DateFormatString
        {
            get
            {
                return _dateFormatString;
            }
            set
            {
                _dateFormatString = value;
            }
        }
    }
}
