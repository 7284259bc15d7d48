/*
 * Checks strings for forbidden substrings and builds the matching warning text. The forbidden list
 * is read once, when the type is first used, from the "InvalidCharacterList" resource split on
 * commas. Because matching is by substring, an entry may be longer than one character, and the
 * resource is not re-read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace melriNex.Helpers
{
    public class ValidationHelper
    {
        private static string INVALID_CHARACTER_MESSAGE = "Invalid characters!\nThe following characters are not permitted: ( {0} )";
        private static string NO_SKIP_LIST_PROVIDED = "No character skip list provided.";

        private static List<string> _invalidCharacters = ResourceHelper.GetResourceValue("InvalidCharacterList").Split(',').ToList();

        public static string InvalidCharactersMessage => string.Format(INVALID_CHARACTER_MESSAGE, string.Join(", ", _invalidCharacters));


        public static string InvalidCharactersMessageWithSkipList(List<String> skipList)
        {
            // A null list returns a fixed notice instead of a message; otherwise the message lists
            // the entries of skipList itself.
            if(skipList == null) return NO_SKIP_LIST_PROVIDED;

            return string.Format(INVALID_CHARACTER_MESSAGE, string.Join(", ", skipList));
        }

        public static bool HasInvalidCharacters(string value)
        {
            return _invalidCharacters.Any(s => value.Contains(s));          
        }


        public static bool HasInvalidCharacters(params string[] valueList)
        {
            // True when any given value contains any forbidden entry; an empty array gives false.
            return valueList.Where(x => _invalidCharacters.Any(y => x.Contains(y))).ToList().Count > 0;
        }


        public static bool HasInvalidCharactersWithSkipList(string value, List<string> valuesToSkip)
        {
            // Works on a copy, so removing skipped entries leaves the shared list unchanged; a
            // null skip list checks against the full list.
            List<string> invalidCharList = new List<string>(_invalidCharacters);

            if (valuesToSkip != null)
            {
                invalidCharList.RemoveAll(x => valuesToSkip.Contains(x));
            }

            return invalidCharList.Any(s => value.Contains(s));
        }


        public static bool HasInvalidCharactersInList(string value, List<String> list)
        {
            // A null list counts as no match, so the method returns false.
            if (list == null) return false;
                    
            return list.Any(s => value.Contains(s));           
        }

    }
}
