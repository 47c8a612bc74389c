/*
 * Holds serializable tag definitions that pair HTML begin and end tags with style tags, and
 * converts each tag's replacement mode text into the enum.
 */
using System;

namespace Dradato.Unity.Utils.HTML2TMP
{
    [Serializable]
    public struct HtmlTags
    {
        public Tag[] htmlTags;

        [Serializable]
        public struct Tag
        {
            public string htmlType;
            public string htmlBeginTag;
            public string htmlEndTag;

            public string styleBeginTag;
            public string styleEndTag;

            public string replacementMode;
            public TagReplacementMode ReplacementMode
            {
                get
                {
                    TagReplacementMode mode;
                    // Case is ignored, so "emptytag" matches EmptyTag; numeric text such as "3"
                    // also parses, while null or unknown names fall back to OnlyTags.
                    if (Enum.TryParse(replacementMode, true, out mode))
                    {
                        return mode;
                    }
                    return TagReplacementMode.OnlyTags;
                }
            }
        }
    }
}
