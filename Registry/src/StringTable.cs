/*
 * Decodes strings on demand from a packed character table and caches each result in a fixed slot.
 * Also provides static pass-through wrappers around string, collection, XML, file system, console,
 * process and iTextSharp PDF calls. DecodeString is the only member that touches the shared static
 * state in Key, Data and Cache. Every wrapper takes trailing selector and salt arguments. In
 * ReplaceText, GetNodeName, GetBaseName and PathExists, the XOR of those two picks which operation
 * runs. The other wrappers forward straight to one library call. Wrappers cast their generic
 * arguments through object to string, so a non-string argument throws InvalidCastException, while
 * null passes through as null.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using iTextSharp.text.pdf;

/// <summary>
/// The helper groups live in the nested TextHelpers and DocumentHelpers classes; they share no
/// state with the decoder.
/// </summary>
internal sealed class StringTable {
    /// <summary>
    /// DecodeString XORs each output char with an entry from this array, picking the entry by
    /// position modulo its length; an empty array would make that modulo divide by zero.
    /// </summary>
    private static readonly char[] Key = "KEY_PLACEHOLDER".ToCharArray();
    /// <summary>
    /// DecodeString reads this as records. Each record holds a mask char, a masked header char and
    /// a char that XORs with the mask to give the cache slot. An optional masked length-extension
    /// char follows, then the encoded characters stored in reverse order.
    /// </summary>
    private static readonly char[] Data = new char[]{'팟', '팑', '팟', '\uE148', '\uDF47', '\uF38E', '킣', '촧', '\uE69C', '\uF06A', '칰', '\uE140', '\uDF17', '\uF382', '키', '촥', '\uE69C', '㰃', '㰒', '㰂', '∰', 'ৡ', 'ὗ', 'ℳ', '้', 'ぼ', 'ᲆ', '㿼', '∾', 'ৰ', 'ἢ', '℮', 'ำ', '々', 'ᲈ', '㾘', '≊', '佟', '佝', '佝', '剼', '紖', '見', '﨎', '降', '젂', '\uF65B', '\uDAD4', '料', '詎', '詈', '詊', '霹', '례', '蘘', 'ꪗ', '觡', '鐪', '존', '졲', '족', '\uEB09', '픃', '奄', '쐢', '\uE8B9', '쯀', '巣', '工', '工', '桊', '纟', '䂁', '濺', '冲', '素', '\uF1FB', '\uF1FC', '\uF1FC', '\uF25E', '\uEF80', '쑏', '튔', '\uEC85', '쏻', 'ﶧ', 'ℒ', '℗', 'ℚ', '⊵', '㽰', 'ᒭ', 'ɾ', '㱤', '㜫', '㜪', '㜢', '⩉', '쌉', '쏄', '쌃', '\uDE46', '\uF101', '콁', '\uE3CC', '삯', '\uDD72', '\uF6B9', '\uE078', '\uDE26', '\uF101', '콁', '\uE3CC', '삯', '\uDD72', '\uF6B9', '\uE078', '\uDE34', '\uF13F', '켍', '\uE3F8', '사', '\uDD6B', '\uF6A6', '\uE074', '\uDE26', '\uF103', '콘', '\uE3C7', '사', '\uDD7A', '\uF6FB', '\uE05B', '\uDE3B', '\uF10F', '콞', '\uE3C4', '삤', '\uDD7B', '\uF6B8', '\uE069', '\uDE7D', '\uF101', '콁', '\uE3CC', '삯', '\uDD6A', '\uF6A1', '\uE06F', '\uDE26', '\uF110', '콘', '\uE3D5', '삽', '\uDD6B', '\uF6BB', '\uE02F', '\uDE3B', '\uF101', '콁', '\uE3CC', '삯', '\uDD6A', '\uF6B1', '\uE067', '\uDE69', '\uF105', '콙', '\uE398', '삽', '\uDD7B', '\uF6B3', '\uE072', '\uDE7A', '\uF110', '켂', '\uE385', '사', '\uDD72', '\uF6BD', '\uE066', '\uDE7E', '\uF107', '콟', '\uE3D0', '삦', '\uDD6D', '\uF6E9', '\uE065', '\uDE78', '\uF116', '콘', '\uE3CA', '삺', '\uDD31', '\uF6F4', '\uE070', '\uDE76', '\uF11C', '콙', '\uE3C0', '삺', '\uDD3E', '\uF6EE', '\uE020', '\uDE7E', '\uF103', '콌', '\uE3D6', '삜', '홃', '홃', '홈', '\uF254', '\uF242', '\uF258', '\uF1B4', '\uEC79', '잩', '턩', '\uEF35', '쁐', '\uFE08', '튝', '\uF1B4', '\uEC37', '쟦', '턳', '\uEF66', '쁊', '︕', '튗', '\uF1F0', '\uEC63', '쟬', '턱', '\uEF2F', '쁿', 'ٱ', 'ٷ', 'ټ', '⚯', 'מ', '\u180E', '㏘', '┍', 'ᬢ', '㐄', '㐁', '㐊', 'ᓍ', '㞨', '⩧', 'ư', '\u1759', '᭣', '᭹', '᭬', '⺞', '㡐', 'ّ', '⥺', '᜴', '㮦', 'ᣛ', 'ԑ', '⺞', '㠞', '؞', '⥠', 'ᝧ', '㮼', 'ᣆ', 'ԛ', '⻚', '㡊', 'ؔ', '⥢', 'ᜮ', '㮉', 'ᢃ', 'Ը', '⻳', '㠲', '옌', '옋', '옜', '언', '\uD878', '\uF3B4', '\uE56F', '\uDB7C', '\uF414', '쩻', 'ኗ', 'ኟ', 'ኆ', '₉', 'ỗ', '㉉', 'ᄸ', '\u0CF7', '✳', 'ㇻ', '࿎', '\u2455', '\u245D', '⑇', 'ᇺ', 'ܹ', '㤤', 'ᙍ', '⠕', 'Җ', '⟧', '㨒', '퇽', '퇷', '퇮', '\uE3AD', '\uDDBC', '\uF13D', '퉔', '쾌', '\uE454', '\uF281', '첟', '\uE3FE', '\uDD90', 'ᜱ', '᜶', 'ᜥ', '㑊', 'ੌ', '┨', '᭴', '㟸', 'ᒃ', '॥', '埫', '埧', '埾', '䪜', '旲', '宮', '眃', '呅', '䦓', '扟', '璖', '䪘', '旣', '宽', '眄', '솲', '솹', '솤', '춫', '\uE17B', '숞', '\uDFCC', '\uF429', '\uE2CF', '\uDCD5', '\uF3AF', '췢', '\uE16B', '숽', '嚮', '嚩', '嚹', '䯙', '撷', '嫫', '癆', '唊', '䣖', '挾', 'ݛ', 'ݓ', '݃', 'ᥱ', '㋣', '\u243E', 'ᨠ', '㕰', 'ଳ', '➺', 'Ӄ', '힖', '힓', '힏', '짤', '\uE227', '\uF4EB', '쫭', '\uE58F', '瑰', '瑼', '瑪', '䇈', '圍', '椃', '䙹', '砺', '咳', '矙', '樓', '䇌', '圜', '椐', '䙾', '솄', '솃', '솟', '숶', '\uDFFC', '\uF42D', '\uE2EC', '\uDCF3', '\uF39B', '췃', '钥', '钭', '钹', 'ꚺ', '飤', '둪', '霐', '論', 'ꄗ', '럞', '觇', '말', '맖', '맍', '꒰', '诒', '떜', '餈', '멥', 'Ꞧ', '爌', '爄', '爒', '汨', '䞵', '具', '潱', '䀖', '繑', '勅', '熧', '㔲', '㔵', '㔭', 'ᗪ', '㚑', '⭀', '\u0085', 'ᙙ', '⡕', 'ܬ', '臉', '臎', '臩', '돫', '趫', 'ꄫ', '艀', '龎', '둕', 'ꊍ', '䊨', '䊫', '䊉', '扢', '䄌', '峍', '㕊', '㔁', '㕨', '⭾', 'ä', 'ᘭ', '⡵', 'ݟ', '㤏', 'ᖒ', '㛤', '⬤', 'ä', '᙮', '⠾', '݃', '㤜', 'ᗋ', '㚸', '⭯', '¸', 'ᙱ', '⡨', '܈', '㥗', 'ᗟ', '㚳', '⭬', '¸', 'ᘤ', '⠪', '݈', '㥀', 'ᗕ', '㛽', '⭳', 'à', 'ᘴ', '⠯', '܈', '㥁', 'ᗜ', '㛺', '⬩', 'ã', 'ᘫ', '奅', '奕', '奦', '唑', '禄', '嫽', '䜦', '泽', '稿', '䑸', '歮', '唥', '离', '媿', '䜴', '泼', '稾', '䑸', '欇', '葭', '葬', '葉', '놞', '\uE0A4', '\uE0A0', '\uE081', '쏁', '\uFDDB', '튱', '\uECAE', '즥', '즣', '즃', 'ﰈ', '\uEAC1', '퓏', '﮼', '엤', '\uE97A', '\uE38D', '\uE388', '\uE3AA', '홭', '상', 'ﻏ', '톹', '\uEFFD', '\uF709', '\uF70D', '\uF721', '푥', '\uEA6B', '씝', 'ﭙ', 'ᴈ', 'ᴎ', 'ᴡ', '⢸', '㹮', 'n', '⼖', 'ᅙ', '㷇', '襦', '襷', '襌', '蕸', '꦳', '諒', '霃', '볞', 'ꨟ', '鐛', '뭹', '蔒', 'ꧪ', '諁', '霟', '볒', 'ꨛ', '鐀', '뭮', '蔑', '㝻', '㝿', '㝐', 'ឲ', '㓖', '⤍', 'ˈ', 'ꯘ', 'ꯙ', '꯴', '裬', '覟', '覚', '覲', 'ꫳ', '铸', '뮞', '藚', 'ꥅ', 'ꗖ', 'ꗙ', 'ꗸ', '믻', '逫', '蚺', '뢨', '韏', 'ꦛ', '蔮', '\uA636', '뮦', '遥', '蚶', '뢰', '韏', 'ꦗ', '蔩', '즕', '즄', '즺', '﯂', '양', '\uE94D', '쨶', 'ퟧ', 'ﰢ', '\uEAFE', '퓲', 'ﮫ', '양', '\uE95E', '쨻', 'ퟫ', 'ﰼ', '\uEAE8', '퓢', 'ﮫ', 'ú', 'è', 'Ê', '̀', 'ọ', '㕔', '⎗', 'ᶚ', '㋸', '\u0CA9', '\u202F', '͟', 'Ầ', '㔇', '⎔', 'ᶆ', '㋾', 'ಪ', '•', '͟', 'Ế', '⑶', '⑦', '⑇', 'ᘡ', '⡲', 'Ҩ', '⟙', '㨉', 'ᇟ', '܊', '㤥', 'ᘻ', '⠵', 'Ҵ', '⟟', '㨕', 'ᇟ', 'ܚ', '㤷', '뱸', '뱪', '뱊', '뾂', 'ꉏ', '觗', '鼔', 'ꄉ', '蹠', '뀸', '鲻', '뿊', 'ꈿ', '覅', '鼖', 'ꄄ', '蹼', '뀨', '鲠', '뿝', 'ꈼ', '鎾', '鎯', '鎍', '躖', 'ꇳ', '鿨', '덽', '逊', '跈', 'ꘆ', '냅', '軯', 'ꇳ', '鿽', '덼', '逗', '距', 'ꘗ', '냒', '軿', '킞', '킈', '킪', '\uF3AD', '춬', '\uE296', '\uDCCE', '\uF053', '팚', '컧', '\uE52C', '\uF3FE', '췸', '\uE292', '\uDCDF', '\uF040', '팝', '캩', '\uE524', '\uF3F9', '췥', '\uE287', '\uDCCE', '\uF057', '팍', '폴', '폽', '폁', '\uF317', '큲', '춭', '\uE660', '\uF0AD', '캧', '\uE1D4', '\uDF9F', '\uF316', '\uE966', '\uE971', '\uE950', '\uDB2B', '\uE527', '즺', '\uEADF', '\uF725', '\uDC9B', '쨊', '\uF402', '\uDB62', '\uE536', '즩', '\uEAC3', '\uF703', '\uDCD2', '쨫', '\uF454', '\uDB6F', '\uE52B', '즦', '\uEAC7', '\uF707', '\uDCD5', '쨦', '笵', '筢', '笂', '堒', '晃', '䤽', '督', '寰', '碀', '敓', '亍', '塎', '昇', '䥿', '睞', '察', '碻', '敫', '亸', '塽', '晪', '䤗', '睟', '宾', '磕', '敐', '亇', '堜', '昀', '䤗', '睗', '寗', '碼', '敲', '亩', '塱', '昀', '䥸', '眼', '容', '磜', '攜', '仗', '堁', '時', '䤨', '睨', '寭', '磕', '敒', '亅', '塄', '晓', '䤽', '睢', '宥', '磝', '攂', '穐', '穑', '穨', '媠', '\uF8AF', '\uF8AB', '\uF896', '\uFB09', '\uE6DC', '촂', '\uDB88', '\uF2B0', '\uF2B9', '\uF28A', '\uEFE7', '삐', 'ﻕ', '퉒', '\uF135', '\uECEB', '윤', '퇿', '\uEF87', '늶', '늤', '늍', '鈺', '녌', '겁', '蜎', '釓', '꿍', '肝', '뺲', '鉽', '넘', '곈', '蜟', '釞', '꿖', '肾', '뻼', '鉿', '넱', '吅', '各', '吹', '眬', '鱞', '鱆', '鱣', '鿃', '舴', 'ꦶ', '뼬', '腶', '깎', '過', '벉', '鿅', '艩', 'ꧾ', '뽥', '脷', '깎', '運', '벉', '龾', '艳', 'ꧾ', '뽤', '脷', '깎', '遊', '벉', '嵗', '嵙', '嵩', '緊', '座', '䍮', '梺', '繯', '䁳', '漊', '兇', '緊', '庹', '䍰', '梹', '繰', '䁶', '杀', '杆', '板', '歔', '䟟', '撮', '祤', '勗', '䐙'};
    /// <summary>
    /// The slot from a record indexes into this array, so a slot of 64 or more throws
    /// IndexOutOfRangeException. Two records that give the same slot share one cache entry, and the
    /// first decoded string wins.
    /// </summary>
    private static readonly string[] Cache = new string[64];

    internal static string DecodeString(Type type, int index, int salt) {
        // The record start comes from XOR-ing index with the constant and salt. Callers must pass
        // a pair whose XOR with the constant lands on a record start inside Data.
        int offset = index ^ 643510228 ^ salt;
        // The slot is computed and checked before any decoding, so repeat calls for a cached slot
        // return without touching the rest of the record.
        int slot = Data[offset + 2] ^ Data[offset];
        string cached = Cache[slot];
        if (cached != null) {
            return cached;
        }
        StringBuilder builder = new StringBuilder();
        char mask = Data[offset];
        int position = offset;
        // The header is unmasked with the record's first char. It carries a 15-bit length plus a
        // flag bit (value 32) saying whether an extension char follows.
        int header = Data[position + 1] ^ mask;
        // This skips the mask, header and slot chars so that position points at the first payload
        // or extension char.
        position += 3;
        // Bits 0-4 of the header and bits 6-15 shifted down one form the length, and bit 5 is
        // excluded. Example: header 69 gives 69 & 31 = 5 and (69 & 65472) >> 1 = 32, so length is
        // 37, and 69 & 32 = 0 means there is no extension.
        int length = header & 31 | (header & 65472) >> 1;
        if ((header & 32) != 0) {
            // When the flag is set, the 15-bit length becomes the high part, and the next unmasked
            // char is ORed in as the low part. Position also moves past that char so the payload
            // starts after it.
            length = length << 15 | Data[position++] ^ mask;
        }
        int keyLength = Key.Length;
        // The loop runs i from 1 to length and reads payload entries from last to first. With
        // position 10 and length 3, it reads Data[12], Data[11] and Data[10] in that order. A
        // length of zero yields an empty string, which is still cached.
        for (int i = 1; i <= length; i++) {
            // The key index uses (i + position + 17) modulo the key length, so the same char can
            // decode differently depending on where its record sits.
            builder.Append((char)(mask ^ Data[position + length - i] ^ Key[(i + position + 17) % keyLength]));
        }
        string result = builder.ToString();
        Cache[slot] = result;
        return result;
    }

    [SecuritySafeCritical]
    internal static int IndexOfText<T0, T1>(T0 text, T1 value, int startIndex, int selector, short salt) where T0 : class where T1 : class {
        // Forwards to string.IndexOf(string, int). This returns -1 when value is not found and
        // throws when startIndex is outside the text.
        return ((string)(object)text).IndexOf((string)(object)value, startIndex);
    }

    [SecuritySafeCritical]
    internal static bool HasKey<T0, T1>(T0 dictionary, T1 key, int selector, int salt) where T0 : StringDictionary where T1 : class {
        return dictionary.ContainsKey((string)(object)key);
    }

    [SecuritySafeCritical]
    internal static Encoding SelectEncoding(int selector, int salt) {
        return Encoding.UTF8;
    }

    [SecuritySafeCritical]
    internal static void AddEntry<T0, T1, T2>(T2 dictionary, T1 key, T0 value, int selector, char salt) where T0 : class where T1 : class where T2 : StringDictionary {
        dictionary.Add((string)(object)key, (string)(object)value);
    }

    [SecuritySafeCritical]
    internal static void RemoveKey<T0, T1>(T0 table, T1 key, char selector, short salt) where T0 : Hashtable {
        table.Remove(key);
    }

    [SecuritySafeCritical]
    internal static XmlNode SelectNode<T0, T1, T2>(T2 node, T1 xpath, T0 namespaces, int selector, short salt) where T0 : XmlNamespaceManager where T1 : class where T2 : XmlNode {
        return node.SelectSingleNode((string)(object)xpath, namespaces);
    }

    [SecuritySafeCritical]
    internal static XmlNodeList GetChildNodes<T0>(T0 node, char selector, short salt) where T0 : XmlNode {
        return node.ChildNodes;
    }

    [SecuritySafeCritical]
    internal static IEnumerator GetNodeEnumerator<T0>(T0 node, char selector, char salt) where T0 : XmlNode {
        return node.GetEnumerator();
    }

    [SecuritySafeCritical]
    internal static string GetFullName<T0>(T0 info, int selector, short salt) where T0 : FileSystemInfo {
        return info.FullName;
    }

    [SecuritySafeCritical]
    internal static string ReplaceText<T0, T1, T2>(T2 first, T1 second, T0 third, short selector, int salt) where T0 : class where T1 : class where T2 : class {
        switch ((salt ^ selector) - 112) {
        case 0:
            return ((string)(object)first).Replace((string)(object)second, (string)(object)third);
        case 1:
            return string.Concat((string)(object)first, (string)(object)second, (string)(object)third);
        default:
            return null;
        }
    }

    [SecuritySafeCritical]
    internal static void PrintLine<T0>(T0 format, object[] args, int selector, int salt) where T0 : class {
        Console.WriteLine((string)(object)format, args);
    }

    [SecuritySafeCritical]
    internal static void ExitProcess(int exitCode, short selector, int salt) {
        Environment.Exit(exitCode);
    }

    /// <summary>
    /// Wrappers for text, regex, encoding, console, hashtable, XML and directory operations.
    /// </summary>
    internal sealed class TextHelpers {
        [SecuritySafeCritical]
        internal static string ReplacePattern<T0, T1, T2>(T2 regex, T0 input, T1 replacement, char selector, short salt) where T0 : class where T1 : class where T2 : Regex {
            // Regex.Replace replaces every match in input, and the replacement may refer to groups
            // with $-syntax.
            return regex.Replace((string)(object)input, (string)(object)replacement);
        }

        [SecuritySafeCritical]
        internal static Encoding GetEncodingByName<T0>(T0 name, char selector, int salt) where T0 : class {
            // Encoding.GetEncoding throws ArgumentException when no encoding has the given name.
            return Encoding.GetEncoding((string)(object)name);
        }

        [SecuritySafeCritical]
        internal static string ConcatStrings<T0, T1>(T0 first, T1 second, short selector, short salt) where T0 : class where T1 : class {
            // string.Concat treats a null argument as an empty string.
            return string.Concat((string)(object)first, (string)(object)second);
        }

        [SecuritySafeCritical]
        internal static void PrintValue<T0>(T0 text, int selector, int salt) where T0 : class {
            Console.WriteLine((string)(object)text);
        }

        [SecuritySafeCritical]
        internal static bool HasEntry<T0, T1>(T1 table, T0 key, char selector, short salt) where T1 : Hashtable {
            return table.ContainsKey(key);
        }

        [SecuritySafeCritical]
        internal static void LoadDocument<T0, T1>(T1 document, T0 path, short selector, char salt) where T0 : class where T1 : XmlDocument {
            // XmlDocument.Load replaces any content the document already holds with what is read
            // from the path.
            document.Load((string)(object)path);
        }

        [SecuritySafeCritical]
        internal static string GetNodeName<T0>(T0 node, short selector, char salt) where T0 : XmlNode {
            // The result is chosen by (salt ^ selector) - 89. Salt 89 with selector 0 gives Name,
            // including any prefix. Salt 88 with selector 1 gives 1 and returns LocalName without
            // the prefix. Any other result returns null.
            switch ((salt ^ selector) - 89) {
            case 0:
                return node.Name;
            case 1:
                return node.LocalName;
            default:
                return null;
            }
        }

        [SecuritySafeCritical]
        internal static string GetBaseName<T0>(T0 text, int selector, short salt) where T0 : class {
            // The operation is chosen by (salt ^ selector) - 112. A result of 0 lowercases the
            // text using the current culture, and a result of 1 returns the file name with its
            // directory and extension removed. Anything else returns null.
            switch ((salt ^ selector) - 112) {
            case 0:
                return ((string)(object)text).ToLower();
            case 1:
                return Path.GetFileNameWithoutExtension((string)(object)text);
            default:
                return null;
            }
        }

        [SecuritySafeCritical]
        internal static string GetAttributeValue<T0, T1>(T1 reader, T0 name, char selector, char salt) where T0 : class where T1 : XmlReader {
            // XmlReader.GetAttribute returns null when the current node has no attribute with that
            // name.
            return reader.GetAttribute((string)(object)name);
        }

        [SecuritySafeCritical]
        internal static string JoinFourStrings<T0, T1, T2, T3>(T2 first, T1 second, T0 third, T3 fourth, short selector, short salt) where T0 : class where T1 : class where T2 : class where T3 : class {
            return string.Concat((string)(object)first, (string)(object)second, (string)(object)third, (string)(object)fourth);
        }

        [SecuritySafeCritical]
        internal static DirectoryInfo EnsureDirectory<T0>(T0 path, int selector, short salt) where T0 : class {
            // Directory.CreateDirectory creates any missing parent directories. If the directory
            // already exists, it returns its info without error.
            return Directory.CreateDirectory((string)(object)path);
        }
    }

    /// <summary>
    /// Wrappers for StringDictionary lookups, existence checks, iTextSharp reader calls, XML
    /// namespace setup and substrings.
    /// </summary>
    internal sealed class DocumentHelpers {
        [SecuritySafeCritical]
        internal static string GetDictionaryValue<T0, T1>(T1 dictionary, T0 key, short selector, int salt) where T0 : class where T1 : StringDictionary {
            // The StringDictionary indexer returns null for a missing key rather than throwing.
            return dictionary[(string)(object)key];
        }

        [SecuritySafeCritical]
        internal static bool PathExists<T0>(T0 path, char selector, short salt) where T0 : class {
            // The check is chosen by (salt ^ selector) - 4. A result of 0 tests for a file and a
            // result of 1 tests for a directory, and each check returns false for the other kind
            // of entry.
            switch ((salt ^ selector) - 4) {
            case 0:
                return File.Exists((string)(object)path);
            case 1:
                return Directory.Exists((string)(object)path);
            default:
                return true;
            }
        }

        [SecuritySafeCritical]
        internal static PdfDictionary GetCatalogDictionary<T0>(T0 reader, char selector, char salt) where T0 : PdfReader {
            // Returns the PDF's document catalog dictionary, the root object read by the reader.
            return reader.Catalog;
        }

        [SecuritySafeCritical]
        internal static int PruneUnusedObjects<T0>(T0 reader, int selector, short salt) where T0 : PdfReader {
            // Drops objects that are unreachable from the document's trailer and returns how many
            // were removed.
            return reader.RemoveUnusedObjects();
        }

        [SecuritySafeCritical]
        internal static XmlNameTable GetNameTable<T0>(T0 document, char selector, short salt) where T0 : XmlDocument {
            return document.NameTable;
        }

        [SecuritySafeCritical]
        internal static void RegisterNamespace<T0, T1, T2>(T0 manager, T2 prefix, T1 uri, int selector, char salt) where T0 : XmlNamespaceManager where T1 : class where T2 : class {
            manager.AddNamespace((string)(object)prefix, (string)(object)uri);
        }

        [SecuritySafeCritical]
        internal static string GetSubstring<T0>(T0 text, int startIndex, int length, int selector, int salt) where T0 : class {
            // Substring throws ArgumentOutOfRangeException when startIndex plus length runs past
            // the end of the text.
            return ((string)(object)text).Substring(startIndex, length);
        }
    }
}
