/*
 * Holds a serializable list of string replacement pairs for characters, and numbers the ways a tag
 * and its content can be kept or removed.
 */
using System;

namespace Dradato.Unity.Utils.HTML2TMP
{
    [Serializable]
    public struct SpecialChars
    {
        public Char[] specialChars;

        [Serializable]
        public struct Char
        {
            public string character;
            public string replacement;
        }
    }

    /// <summary>
    /// Values start at 1, so a default-initialised field of this type holds 0, which matches no
    /// mode.
    /// </summary>
    public enum TagReplacementMode
    {
        // <tag>text</tag> => <tag>text</tag>
        OnlyTags = 1,
        // <tag>text</tag> => <tag></tag>
        EmptyTag = 2,
        // <tag>text</tag> =>
        RemoveTagsAndContent = 3,
        // <tag>text</tag> => text</tag>
        RemoveLeadingBegin = 4,
        // <tag>text</tag> => text
        RemoveIncludingBegin = 5,
        // <tag>text</tag> => <tag>text
        RemoveTrailingEnd = 6,
        // <tag>text</tag> => <tag>text
        RemoveIncludingEnd = 7
    }
}
