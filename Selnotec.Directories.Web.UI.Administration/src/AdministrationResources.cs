namespace Selnotec.Directories.Web.UI.Administration
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0"), DebuggerNonUserCode]
    internal class AdministrationResources
    {
        internal static ResourceManager ResourceMan;
        internal static CultureInfo CultureOverride;

        internal AdministrationResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ResourceMan == null)
                {
                    ResourceMan = new ResourceManager(StringLookup.eb(0x52a), typeof(AdministrationResources).Assembly);
                }
                return ResourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return CultureOverride;
            }
            set
            {
                CultureOverride = value;
            }
        }

        internal static string ResourceText001 =>
            ResourceManager.GetString(StringLookup.eb(0x546), Culture);

        internal static string ResourceText002 =>
            ResourceManager.GetString(StringLookup.eb(0x56c), Culture);

        internal static string ResourceText003 =>
            ResourceManager.GetString(StringLookup.eb(0x5c4), Culture);

        internal static string ResourceText004 =>
            ResourceManager.GetString(StringLookup.eb(0x5f4), Culture);

        internal static string ResourceText005 =>
            ResourceManager.GetString(StringLookup.eb(0x60e), Culture);

        internal static string ResourceText006 =>
            ResourceManager.GetString(StringLookup.eb(0x654), Culture);

        internal static string ResourceText007 =>
            ResourceManager.GetString(StringLookup.eb(0x68e), Culture);

        internal static string ResourceText008 =>
            ResourceManager.GetString(StringLookup.eb(0x6d2), Culture);

        internal static string ResourceText009 =>
            ResourceManager.GetString(StringLookup.eb(0x6f0), Culture);

        internal static string ResourceText010 =>
            ResourceManager.GetString(StringLookup.eb(0x70a), Culture);

        internal static string ResourceText011 =>
            ResourceManager.GetString(StringLookup.eb(0x710), Culture);

        internal static string ResourceText012 =>
            ResourceManager.GetString(StringLookup.eb(0x72e), Culture);

        internal static string ResourceText013 =>
            ResourceManager.GetString(StringLookup.eb(0x736), Culture);

        internal static string ResourceText014 =>
            ResourceManager.GetString(StringLookup.eb(0x744), Culture);

        internal static string ResourceText015 =>
            ResourceManager.GetString(StringLookup.eb(0x758), Culture);

        internal static string ResourceText016 =>
            ResourceManager.GetString(StringLookup.eb(0x76c), Culture);

        internal static string ResourceText017 =>
            ResourceManager.GetString(StringLookup.eb(0x786), Culture);

        internal static string ResourceText018 =>
            ResourceManager.GetString(StringLookup.eb(0x7b8), Culture);

        internal static string ResourceText019 =>
            ResourceManager.GetString(StringLookup.eb(0x7d8), Culture);

        internal static string ResourceText020 =>
            ResourceManager.GetString(StringLookup.eb(0x7f8), Culture);

        internal static string ResourceText021 =>
            ResourceManager.GetString(StringLookup.eb(0x812), Culture);

        internal static string ResourceText022 =>
            ResourceManager.GetString(StringLookup.eb(0x84e), Culture);

        internal static string ResourceText023 =>
            ResourceManager.GetString(StringLookup.eb(0x870), Culture);

        internal static string ResourceText024 =>
            ResourceManager.GetString(StringLookup.eb(0x8c8), Culture);

        internal static string ResourceText025 =>
            ResourceManager.GetString(StringLookup.eb(0x8e4), Culture);

        internal static string ResourceText026 =>
            ResourceManager.GetString(StringLookup.eb(0x8ea), Culture);

        internal static string ResourceText027 =>
            ResourceManager.GetString(StringLookup.eb(0x902), Culture);

        internal static string ResourceText028 =>
            ResourceManager.GetString(StringLookup.eb(0x916), Culture);

        internal static string ResourceText029 =>
            ResourceManager.GetString(StringLookup.eb(0x918), Culture);

        internal static string ResourceText030 =>
            ResourceManager.GetString(StringLookup.eb(0x954), Culture);

        internal static string ResourceText031 =>
            ResourceManager.GetString(StringLookup.eb(0x95a), Culture);

        internal static string ResourceText032 =>
            ResourceManager.GetString(StringLookup.eb(0x9b4), Culture);

        internal static string ResourceText033 =>
            ResourceManager.GetString(StringLookup.eb(0x9e2), Culture);

        internal static string ResourceText034 =>
            ResourceManager.GetString(StringLookup.eb(0xa4a), Culture);

        internal static string ResourceText035 =>
            ResourceManager.GetString(StringLookup.eb(0xa6c), Culture);

        internal static string ResourceText036 =>
            ResourceManager.GetString(StringLookup.eb(0xa9a), Culture);

        internal static string ResourceText037 =>
            ResourceManager.GetString(StringLookup.eb(0xae8), Culture);

        internal static string ResourceText038 =>
            ResourceManager.GetString(StringLookup.eb(0xb10), Culture);

        internal static string ResourceText039 =>
            ResourceManager.GetString(StringLookup.eb(0xb5a), Culture);

        internal static string ResourceText040 =>
            ResourceManager.GetString(StringLookup.eb(0xb80), Culture);

        internal static string ResourceText041 =>
            ResourceManager.GetString(StringLookup.eb(0xbba), Culture);

        internal static string ResourceText042 =>
            ResourceManager.GetString(StringLookup.eb(0xbe6), Culture);

        internal static string ResourceText043 =>
            ResourceManager.GetString(StringLookup.eb(0xc10), Culture);

        internal static string ResourceText044 =>
            ResourceManager.GetString(StringLookup.eb(0xc36), Culture);

        internal static string ResourceText045 =>
            ResourceManager.GetString(StringLookup.eb(0xc98), Culture);

        internal static string ResourceText046 =>
            ResourceManager.GetString(StringLookup.eb(0xcc2), Culture);

        internal static string ResourceText047 =>
            ResourceManager.GetString(StringLookup.eb(0xcdc), Culture);

        internal static string ResourceText048 =>
            ResourceManager.GetString(StringLookup.eb(0xcf2), Culture);

        internal static string ResourceText049 =>
            ResourceManager.GetString(StringLookup.eb(0xd14), Culture);

        internal static string ResourceText050 =>
            ResourceManager.GetString(StringLookup.eb(0xd2a), Culture);

        internal static string ResourceText051 =>
            ResourceManager.GetString(StringLookup.eb(0xd44), Culture);

        internal static string ResourceText052 =>
            ResourceManager.GetString(StringLookup.eb(0xd5a), Culture);

        internal static string ResourceText053 =>
            ResourceManager.GetString(StringLookup.eb(0xdc0), Culture);

        internal static string ResourceText054 =>
            ResourceManager.GetString(StringLookup.eb(0xde6), Culture);

        internal static string ResourceText055 =>
            ResourceManager.GetString(StringLookup.eb(0xe1a), Culture);

        internal static string ResourceText056 =>
            ResourceManager.GetString(StringLookup.eb(0xe5a), Culture);

        internal static string ResourceText057 =>
            ResourceManager.GetString(StringLookup.eb(0xe7e), Culture);

        internal static string ResourceText058 =>
            ResourceManager.GetString(StringLookup.eb(0xea0), Culture);

        internal static string ResourceText059 =>
            ResourceManager.GetString(StringLookup.eb(0xeae), Culture);

        internal static string ResourceText060 =>
            ResourceManager.GetString(StringLookup.eb(0xeb4), Culture);

        internal static string ResourceText061 =>
            ResourceManager.GetString(StringLookup.eb(0xeca), Culture);

        internal static string ResourceText062 =>
            ResourceManager.GetString(StringLookup.eb(0xf0c), Culture);

        internal static string ResourceText063 =>
            ResourceManager.GetString(StringLookup.eb(0xf44), Culture);

        internal static string ResourceText064 =>
            ResourceManager.GetString(StringLookup.eb(0xf70), Culture);

        internal static string ResourceText065 =>
            ResourceManager.GetString(StringLookup.eb(0xf86), Culture);

        internal static string ResourceText066 =>
            ResourceManager.GetString(StringLookup.eb(0xfc4), Culture);

        internal static string ResourceText067 =>
            ResourceManager.GetString(StringLookup.eb(0xfea), Culture);

        internal static string ResourceText068 =>
            ResourceManager.GetString(StringLookup.eb(0x102c), Culture);

        internal static string ResourceText069 =>
            ResourceManager.GetString(StringLookup.eb(0x1058), Culture);

        internal static string ResourceText070 =>
            ResourceManager.GetString(StringLookup.eb(0x107e), Culture);

        internal static string ResourceText071 =>
            ResourceManager.GetString(StringLookup.eb(0x1094), Culture);

        internal static string ResourceText072 =>
            ResourceManager.GetString(StringLookup.eb(0x10ba), Culture);

        internal static string ResourceText073 =>
            ResourceManager.GetString(StringLookup.eb(0x10e0), Culture);

        internal static string ResourceText074 =>
            ResourceManager.GetString(StringLookup.eb(0x10f6), Culture);

        internal static string ResourceText075 =>
            ResourceManager.GetString(StringLookup.eb(0x1134), Culture);

        internal static string ResourceText076 =>
            ResourceManager.GetString(StringLookup.eb(0x1184), Culture);

        internal static string ResourceText077 =>
            ResourceManager.GetString(StringLookup.eb(0x11d8), Culture);

        internal static string ResourceText078 =>
            ResourceManager.GetString(StringLookup.eb(0x1216), Culture);

        internal static string ResourceText079 =>
            ResourceManager.GetString(StringLookup.eb(0x1270), Culture);

        internal static string ResourceText080 =>
            ResourceManager.GetString(StringLookup.eb(0x12b4), Culture);

        internal static string ResourceText081 =>
            ResourceManager.GetString(StringLookup.eb(0x12f8), Culture);

        internal static string ResourceText082 =>
            ResourceManager.GetString(StringLookup.eb(0x1336), Culture);

        internal static string ResourceText083 =>
            ResourceManager.GetString(StringLookup.eb(0x1386), Culture);

        internal static string ResourceText084 =>
            ResourceManager.GetString(StringLookup.eb(0x13dc), Culture);

        internal static string ResourceText085 =>
            ResourceManager.GetString(StringLookup.eb(0x1414), Culture);

        internal static string ResourceText086 =>
            ResourceManager.GetString(StringLookup.eb(0x148c), Culture);

        internal static string ResourceText087 =>
            ResourceManager.GetString(StringLookup.eb(0x14ba), Culture);

        internal static string ResourceText088 =>
            ResourceManager.GetString(StringLookup.eb(0x150a), Culture);

        internal static string ResourceText089 =>
            ResourceManager.GetString(StringLookup.eb(0x1572), Culture);

        internal static string ResourceText090 =>
            ResourceManager.GetString(StringLookup.eb(0x15cc), Culture);

        internal static string ResourceText091 =>
            ResourceManager.GetString(StringLookup.eb(0x15f2), Culture);

        internal static string ResourceText092 =>
            ResourceManager.GetString(StringLookup.eb(0x1618), Culture);

        internal static string ResourceText093 =>
            ResourceManager.GetString(StringLookup.eb(0x1668), Culture);

        internal static string ResourceText094 =>
            ResourceManager.GetString(StringLookup.eb(0x16a6), Culture);

        internal static string ResourceText095 =>
            ResourceManager.GetString(StringLookup.eb(0x16e4), Culture);

        internal static string ResourceText096 =>
            ResourceManager.GetString(StringLookup.eb(0x171a), Culture);

        internal static string ResourceText097 =>
            ResourceManager.GetString(StringLookup.eb(0x1740), Culture);

        internal static string ResourceText098 =>
            ResourceManager.GetString(StringLookup.eb(0x1774), Culture);

        internal static string ResourceText099 =>
            ResourceManager.GetString(StringLookup.eb(0x17a4), Culture);

        internal static string ResourceText100 =>
            ResourceManager.GetString(StringLookup.eb(0x17ca), Culture);

        internal static string ResourceText101 =>
            ResourceManager.GetString(StringLookup.eb(0x17f8), Culture);

        internal static string ResourceText102 =>
            ResourceManager.GetString(StringLookup.eb(0x1830), Culture);

        internal static string ResourceText103 =>
            ResourceManager.GetString(StringLookup.eb(0x1862), Culture);

        internal static string ResourceText104 =>
            ResourceManager.GetString(StringLookup.eb(0x18be), Culture);

        internal static string ResourceText105 =>
            ResourceManager.GetString(StringLookup.eb(0x18ee), Culture);

        internal static string ResourceText106 =>
            ResourceManager.GetString(StringLookup.eb(0x1914), Culture);

        internal static string ResourceText107 =>
            ResourceManager.GetString(StringLookup.eb(0x192a), Culture);

        internal static string ResourceText108 =>
            ResourceManager.GetString(StringLookup.eb(0x1946), Culture);

        internal static string ResourceText109 =>
            ResourceManager.GetString(StringLookup.eb(0x1968), Culture);

        internal static string ResourceText110 =>
            ResourceManager.GetString(StringLookup.eb(0x198a), Culture);

        internal static string ResourceText111 =>
            ResourceManager.GetString(StringLookup.eb(0x19c2), Culture);

        internal static string ResourceText112 =>
            ResourceManager.GetString(StringLookup.eb(0x19e8), Culture);

        internal static string ResourceText113 =>
            ResourceManager.GetString(StringLookup.eb(0x1a02), Culture);

        internal static string ResourceText114 =>
            ResourceManager.GetString(StringLookup.eb(0x1a40), Culture);

        internal static string ResourceText115 =>
            ResourceManager.GetString(StringLookup.eb(0x1a66), Culture);

        internal static string ResourceText116 =>
            ResourceManager.GetString(StringLookup.eb(0x1ab4), Culture);

        internal static string ResourceText117 =>
            ResourceManager.GetString(StringLookup.eb(0x1ada), Culture);

        internal static string ResourceText118 =>
            ResourceManager.GetString(StringLookup.eb(0x1b00), Culture);

        internal static string ResourceText119 =>
            ResourceManager.GetString(StringLookup.eb(0x1b26), Culture);

        internal static string ResourceText120 =>
            ResourceManager.GetString(StringLookup.eb(0x1b4c), Culture);

        internal static string ResourceText121 =>
            ResourceManager.GetString(StringLookup.eb(0x1b72), Culture);

        internal static string ResourceText122 =>
            ResourceManager.GetString(StringLookup.eb(0x1b98), Culture);

        internal static string ResourceText123 =>
            ResourceManager.GetString(StringLookup.eb(0x1bbe), Culture);

        internal static string ResourceText124 =>
            ResourceManager.GetString(StringLookup.eb(0x1bfa), Culture);

        internal static string ResourceText125 =>
            ResourceManager.GetString(StringLookup.eb(0x1c30), Culture);

        internal static string ResourceText126 =>
            ResourceManager.GetString(StringLookup.eb(0x1c56), Culture);

        internal static string ResourceText127 =>
            ResourceManager.GetString(StringLookup.eb(0x1c9a), Culture);

        internal static string ResourceText128 =>
            ResourceManager.GetString(StringLookup.eb(0x1cd2), Culture);

        internal static string ResourceText129 =>
            ResourceManager.GetString(StringLookup.eb(0x1d02), Culture);

        internal static string ResourceText130 =>
            ResourceManager.GetString(StringLookup.eb(0x1d14), Culture);

        internal static string ResourceText131 =>
            ResourceManager.GetString(StringLookup.eb(0x1d68), Culture);

        internal static string ResourceText132 =>
            ResourceManager.GetString(StringLookup.eb(0x1d8a), Culture);

        internal static string ResourceText133 =>
            ResourceManager.GetString(StringLookup.eb(0x1dac), Culture);

        internal static string ResourceText134 =>
            ResourceManager.GetString(StringLookup.eb(0x1e10), Culture);

        internal static string ResourceText135 =>
            ResourceManager.GetString(StringLookup.eb(0x1e36), Culture);

        internal static string ResourceText136 =>
            ResourceManager.GetString(StringLookup.eb(0x1e4a), Culture);

        internal static string ResourceText137 =>
            ResourceManager.GetString(StringLookup.eb(0x1e64), Culture);

        internal static string ResourceText138 =>
            ResourceManager.GetString(StringLookup.eb(0x1e80), Culture);

        internal static string ResourceText139 =>
            ResourceManager.GetString(StringLookup.eb(0x1eb8), Culture);

        internal static string ResourceText140 =>
            ResourceManager.GetString(StringLookup.eb(0x1ee8), Culture);

        internal static string ResourceText141 =>
            ResourceManager.GetString(StringLookup.eb(0x1f2c), Culture);

        internal static string ResourceText142 =>
            ResourceManager.GetString(StringLookup.eb(0x1f6e), Culture);

        internal static string ResourceText143 =>
            ResourceManager.GetString(StringLookup.eb(0x1f9c), Culture);

        internal static string ResourceText144 =>
            ResourceManager.GetString(StringLookup.eb(0x1fb4), Culture);

        internal static string ResourceText145 =>
            ResourceManager.GetString(StringLookup.eb(0x201e), Culture);

        internal static string ResourceText146 =>
            ResourceManager.GetString(StringLookup.eb(0x2034), Culture);

        internal static string ResourceText147 =>
            ResourceManager.GetString(StringLookup.eb(0x206e), Culture);

        internal static string ResourceText148 =>
            ResourceManager.GetString(StringLookup.eb(0x2098), Culture);

        internal static string ResourceText149 =>
            ResourceManager.GetString(StringLookup.eb(0x20c2), Culture);

        internal static string ResourceText150 =>
            ResourceManager.GetString(StringLookup.eb(0x20dc), Culture);

        internal static string ResourceText151 =>
            ResourceManager.GetString(StringLookup.eb(0x214a), Culture);

        internal static string ResourceText152 =>
            ResourceManager.GetString(StringLookup.eb(0x216c), Culture);

        internal static string ResourceText153 =>
            ResourceManager.GetString(StringLookup.eb(0x2180), Culture);

        internal static string ResourceText154 =>
            ResourceManager.GetString(StringLookup.eb(0x21b4), Culture);

        internal static string ResourceText155 =>
            ResourceManager.GetString(StringLookup.eb(0x21e6), Culture);

        internal static string ResourceText156 =>
            ResourceManager.GetString(StringLookup.eb(0x2218), Culture);

        internal static string ResourceText157 =>
            ResourceManager.GetString(StringLookup.eb(0x223c), Culture);

        internal static string ResourceText158 =>
            ResourceManager.GetString(StringLookup.eb(0x225c), Culture);

        internal static string ResourceText159 =>
            ResourceManager.GetString(StringLookup.eb(0x2286), Culture);

        internal static string ResourceText160 =>
            ResourceManager.GetString(StringLookup.eb(0x2292), Culture);

        internal static string ResourceText161 =>
            ResourceManager.GetString(StringLookup.eb(0x22c0), Culture);

        internal static string ResourceText162 =>
            ResourceManager.GetString(StringLookup.eb(0x22f0), Culture);

        internal static string ResourceText163 =>
            ResourceManager.GetString(StringLookup.eb(0x2314), Culture);

        internal static string ResourceText164 =>
            ResourceManager.GetString(StringLookup.eb(0x2338), Culture);

        internal static string ResourceText165 =>
            ResourceManager.GetString(StringLookup.eb(0x236c), Culture);

        internal static string ResourceText166 =>
            ResourceManager.GetString(StringLookup.eb(0x2390), Culture);

        internal static string ResourceText167 =>
            ResourceManager.GetString(StringLookup.eb(0x23b4), Culture);

        internal static string ResourceText168 =>
            ResourceManager.GetString(StringLookup.eb(0x23fa), Culture);

        internal static string ResourceText169 =>
            ResourceManager.GetString(StringLookup.eb(0x2442), Culture);

        internal static string ResourceText170 =>
            ResourceManager.GetString(StringLookup.eb(0x2474), Culture);

        internal static string ResourceText171 =>
            ResourceManager.GetString(StringLookup.eb(0x24c0), Culture);

        internal static string ResourceText172 =>
            ResourceManager.GetString(StringLookup.eb(0x24e2), Culture);

        internal static string ResourceText173 =>
            ResourceManager.GetString(StringLookup.eb(0x2526), Culture);

        internal static string ResourceText174 =>
            ResourceManager.GetString(StringLookup.eb(0x2568), Culture);

        internal static string ResourceText175 =>
            ResourceManager.GetString(StringLookup.eb(0x257e), Culture);

        internal static string ResourceText176 =>
            ResourceManager.GetString(StringLookup.eb(0x25a0), Culture);

        internal static string ResourceText177 =>
            ResourceManager.GetString(StringLookup.eb(0x25cc), Culture);

        internal static string ResourceText178 =>
            ResourceManager.GetString(StringLookup.eb(0x25f0), Culture);

        internal static string ResourceText179 =>
            ResourceManager.GetString(StringLookup.eb(0x2630), Culture);

        internal static string ResourceText180 =>
            ResourceManager.GetString(StringLookup.eb(0x2668), Culture);

        internal static string ResourceText181 =>
            ResourceManager.GetString(StringLookup.eb(0x2680), Culture);

        internal static string ResourceText182 =>
            ResourceManager.GetString(StringLookup.eb(0x2696), Culture);

        internal static string ResourceText183 =>
            ResourceManager.GetString(StringLookup.eb(0x26ea), Culture);

        internal static string ResourceText184 =>
            ResourceManager.GetString(StringLookup.eb(0x2738), Culture);

        internal static string ResourceText185 =>
            ResourceManager.GetString(StringLookup.eb(0x2744), Culture);

        internal static string ResourceText186 =>
            ResourceManager.GetString(StringLookup.eb(0x278c), Culture);

        internal static string ResourceText187 =>
            ResourceManager.GetString(StringLookup.eb(0x27b6), Culture);

        internal static string ResourceText188 =>
            ResourceManager.GetString(StringLookup.eb(0x27c8), Culture);

        internal static string ResourceText189 =>
            ResourceManager.GetString(StringLookup.eb(0x27ec), Culture);

        internal static string ResourceText190 =>
            ResourceManager.GetString(StringLookup.eb(0x280c), Culture);

        internal static string ResourceText191 =>
            ResourceManager.GetString(StringLookup.eb(0x2880), Culture);

        internal static string ResourceText192 =>
            ResourceManager.GetString(StringLookup.eb(0x28b0), Culture);

        internal static string ResourceText193 =>
            ResourceManager.GetString(StringLookup.eb(0x28fa), Culture);

        internal static string ResourceText194 =>
            ResourceManager.GetString(StringLookup.eb(0x2936), Culture);

        internal static string ResourceText195 =>
            ResourceManager.GetString(StringLookup.eb(0x2968), Culture);

        internal static string ResourceText196 =>
            ResourceManager.GetString(StringLookup.eb(0x2980), Culture);

        internal static string ResourceText197 =>
            ResourceManager.GetString(StringLookup.eb(0x2996), Culture);

        internal static string ResourceText198 =>
            ResourceManager.GetString(StringLookup.eb(0x29ae), Culture);

        internal static string ResourceText199 =>
            ResourceManager.GetString(StringLookup.eb(0x29c4), Culture);

        internal static string ResourceText200 =>
            ResourceManager.GetString(StringLookup.eb(0x29f8), Culture);

        internal static string ResourceText201 =>
            ResourceManager.GetString(StringLookup.eb(0x2a2a), Culture);

        internal static string ResourceText202 =>
            ResourceManager.GetString(StringLookup.eb(0x2a40), Culture);

        internal static string ResourceText203 =>
            ResourceManager.GetString(StringLookup.eb(0x2a78), Culture);

        internal static string ResourceText204 =>
            ResourceManager.GetString(StringLookup.eb(0x2ac2), Culture);

        internal static string ResourceText205 =>
            ResourceManager.GetString(StringLookup.eb(0x2ad8), Culture);

        internal static string ResourceText206 =>
            ResourceManager.GetString(StringLookup.eb(0x2b26), Culture);

        internal static string ResourceText207 =>
            ResourceManager.GetString(StringLookup.eb(0x2b8c), Culture);

        internal static string ResourceText208 =>
            ResourceManager.GetString(StringLookup.eb(0x2bd6), Culture);

        internal static string ResourceText209 =>
            ResourceManager.GetString(StringLookup.eb(0x2bec), Culture);

        internal static string ResourceText210 =>
            ResourceManager.GetString(StringLookup.eb(0x2c12), Culture);

        internal static string ResourceText211 =>
            ResourceManager.GetString(StringLookup.eb(0x2c28), Culture);

        internal static string ResourceText212 =>
            ResourceManager.GetString(StringLookup.eb(0x2c3e), Culture);

        internal static string ResourceText213 =>
            ResourceManager.GetString(StringLookup.eb(0x2cc0), Culture);

        internal static string ResourceText214 =>
            ResourceManager.GetString(StringLookup.eb(0x2d26), Culture);

        internal static string ResourceText215 =>
            ResourceManager.GetString(StringLookup.eb(0x2d78), Culture);

        internal static string ResourceText216 =>
            ResourceManager.GetString(StringLookup.eb(0x2de8), Culture);

        internal static string ResourceText217 =>
            ResourceManager.GetString(StringLookup.eb(0x2e18), Culture);

        internal static string ResourceText218 =>
            ResourceManager.GetString(StringLookup.eb(0x2e34), Culture);

        internal static string ResourceText219 =>
            ResourceManager.GetString(StringLookup.eb(0x2e62), Culture);

        internal static string ResourceText220 =>
            ResourceManager.GetString(StringLookup.eb(0x2e76), Culture);

        internal static string ResourceText221 =>
            ResourceManager.GetString(StringLookup.eb(0x2ee6), Culture);

        internal static string ResourceText222 =>
            ResourceManager.GetString(StringLookup.eb(0x2f06), Culture);

        internal static string ResourceText223 =>
            ResourceManager.GetString(StringLookup.eb(0x2f30), Culture);

        internal static string ResourceText224 =>
            ResourceManager.GetString(StringLookup.eb(0x2f84), Culture);

        internal static string ResourceText225 =>
            ResourceManager.GetString(StringLookup.eb(0x2fce), Culture);

        internal static string ResourceText226 =>
            ResourceManager.GetString(StringLookup.eb(0x2ff2), Culture);

        internal static string ResourceText227 =>
            ResourceManager.GetString(StringLookup.eb(0x3020), Culture);

        internal static string ResourceText228 =>
            ResourceManager.GetString(StringLookup.eb(0x3056), Culture);

        internal static string ResourceText229 =>
            ResourceManager.GetString(StringLookup.eb(0x307c), Culture);

        internal static string ResourceText230 =>
            ResourceManager.GetString(StringLookup.eb(0x30b4), Culture);

        internal static string ResourceText231 =>
            ResourceManager.GetString(StringLookup.eb(0x30da), Culture);

        internal static string ResourceText232 =>
            ResourceManager.GetString(StringLookup.eb(0x3106), Culture);

        internal static string ResourceText233 =>
            ResourceManager.GetString(StringLookup.eb(0x3118), Culture);

        internal static string ResourceText234 =>
            ResourceManager.GetString(StringLookup.eb(0x314e), Culture);

        internal static string ResourceText235 =>
            ResourceManager.GetString(StringLookup.eb(0x31b6), Culture);

        internal static string ResourceText236 =>
            ResourceManager.GetString(StringLookup.eb(0x31f0), Culture);

        internal static string ResourceText237 =>
            ResourceManager.GetString(StringLookup.eb(0x3254), Culture);

        internal static string ResourceText238 =>
            ResourceManager.GetString(StringLookup.eb(0x32a6), Culture);

        internal static string ResourceText239 =>
            ResourceManager.GetString(StringLookup.eb(0x32be), Culture);

        internal static string ResourceText240 =>
            ResourceManager.GetString(StringLookup.eb(0x32d8), Culture);

        internal static string ResourceText241 =>
            ResourceManager.GetString(StringLookup.eb(0x32ea), Culture);

        internal static string ResourceText242 =>
            ResourceManager.GetString(StringLookup.eb(0x332e), Culture);

        internal static string ResourceText243 =>
            ResourceManager.GetString(StringLookup.eb(0x3340), Culture);

        internal static string ResourceText244 =>
            ResourceManager.GetString(StringLookup.eb(0x3366), Culture);

        internal static string ResourceText245 =>
            ResourceManager.GetString(StringLookup.eb(0x3390), Culture);

        internal static string ResourceText246 =>
            ResourceManager.GetString(StringLookup.eb(0x33a6), Culture);

        internal static string ResourceText247 =>
            ResourceManager.GetString(StringLookup.eb(0x33c8), Culture);

        internal static string ResourceText248 =>
            ResourceManager.GetString(StringLookup.eb(0x3402), Culture);

        internal static string ResourceText249 =>
            ResourceManager.GetString(StringLookup.eb(0x343a), Culture);

        internal static string ResourceText250 =>
            ResourceManager.GetString(StringLookup.eb(0x3464), Culture);

        internal static string ResourceText251 =>
            ResourceManager.GetString(StringLookup.eb(0x348c), Culture);

        internal static string ResourceText252 =>
            ResourceManager.GetString(StringLookup.eb(0x34c2), Culture);

        internal static string ResourceText253 =>
            ResourceManager.GetString(StringLookup.eb(0x34f6), Culture);

        internal static string ResourceText254 =>
            ResourceManager.GetString(StringLookup.eb(0x3532), Culture);

        internal static string ResourceText255 =>
            ResourceManager.GetString(StringLookup.eb(0x358c), Culture);

        internal static string ResourceText256 =>
            ResourceManager.GetString(StringLookup.eb(0x35a6), Culture);

        internal static string ResourceText257 =>
            ResourceManager.GetString(StringLookup.eb(0x3604), Culture);

        internal static string ResourceText258 =>
            ResourceManager.GetString(StringLookup.eb(0x361c), Culture);

        internal static string ResourceText259 =>
            ResourceManager.GetString(StringLookup.eb(0x3636), Culture);

        internal static string ResourceText260 =>
            ResourceManager.GetString(StringLookup.eb(0x365c), Culture);

        internal static string ResourceText261 =>
            ResourceManager.GetString(StringLookup.eb(0x366e), Culture);

        internal static string ResourceText262 =>
            ResourceManager.GetString(StringLookup.eb(0x3684), Culture);

        internal static string ResourceText263 =>
            ResourceManager.GetString(StringLookup.eb(0x36f2), Culture);

        internal static string ResourceText264 =>
            ResourceManager.GetString(StringLookup.eb(0x3708), Culture);

        internal static string ResourceText265 =>
            ResourceManager.GetString(StringLookup.eb(0x37aa), Culture);

        internal static string ResourceText266 =>
            ResourceManager.GetString(StringLookup.eb(0x37e4), Culture);

        internal static string ResourceText267 =>
            ResourceManager.GetString(StringLookup.eb(0x382a), Culture);

        internal static string ResourceText268 =>
            ResourceManager.GetString(StringLookup.eb(0x385e), Culture);

        internal static string ResourceText269 =>
            ResourceManager.GetString(StringLookup.eb(0x38da), Culture);

        internal static string ResourceText270 =>
            ResourceManager.GetString(StringLookup.eb(0x393e), Culture);

        internal static string ResourceText271 =>
            ResourceManager.GetString(StringLookup.eb(0x3988), Culture);

        internal static string ResourceText272 =>
            ResourceManager.GetString(StringLookup.eb(0x39d2), Culture);

        internal static string ResourceText273 =>
            ResourceManager.GetString(StringLookup.eb(0x3a3e), Culture);

        internal static string ResourceText274 =>
            ResourceManager.GetString(StringLookup.eb(0x3aaa), Culture);

        internal static string ResourceText275 =>
            ResourceManager.GetString(StringLookup.eb(0x3afe), Culture);

        internal static string ResourceText276 =>
            ResourceManager.GetString(StringLookup.eb(0x3b28), Culture);

        internal static string ResourceText277 =>
            ResourceManager.GetString(StringLookup.eb(0x3b40), Culture);

        internal static string ResourceText278 =>
            ResourceManager.GetString(StringLookup.eb(0x3b56), Culture);

        internal static string ResourceText279 =>
            ResourceManager.GetString(StringLookup.eb(0x3bdc), Culture);

        internal static string ResourceText280 =>
            ResourceManager.GetString(StringLookup.eb(0x3c20), Culture);

        internal static string ResourceText281 =>
            ResourceManager.GetString(StringLookup.eb(0x3c7a), Culture);

        internal static string ResourceText282 =>
            ResourceManager.GetString(StringLookup.eb(0x3d06), Culture);

        internal static string ResourceText283 =>
            ResourceManager.GetString(StringLookup.eb(0x3d3c), Culture);

        internal static string ResourceText284 =>
            ResourceManager.GetString(StringLookup.eb(0x3de8), Culture);

        internal static string ResourceText285 =>
            ResourceManager.GetString(StringLookup.eb(0x3e20), Culture);

        internal static string ResourceText286 =>
            ResourceManager.GetString(StringLookup.eb(0x3e88), Culture);

        internal static string ResourceText287 =>
            ResourceManager.GetString(StringLookup.eb(0x3ee2), Culture);

        internal static string ResourceText288 =>
            ResourceManager.GetString(StringLookup.eb(0x3fa0), Culture);

        internal static string ResourceText289 =>
            ResourceManager.GetString(StringLookup.eb(0x4008), Culture);

        internal static string ResourceText290 =>
            ResourceManager.GetString(StringLookup.eb(0x4070), Culture);

        internal static string ResourceText291 =>
            ResourceManager.GetString(StringLookup.eb(0x4096), Culture);

        internal static string ResourceText292 =>
            ResourceManager.GetString(StringLookup.eb(0x40e0), Culture);

        internal static string ResourceText293 =>
            ResourceManager.GetString(StringLookup.eb(0x4174), Culture);

        internal static string ResourceText294 =>
            ResourceManager.GetString(StringLookup.eb(0x41ba), Culture);

        internal static string ResourceText295 =>
            ResourceManager.GetString(StringLookup.eb(0x42d8), Culture);

        internal static string ResourceText296 =>
            ResourceManager.GetString(StringLookup.eb(0x4330), Culture);

        internal static string ResourceText297 =>
            ResourceManager.GetString(StringLookup.eb(0x43dc), Culture);

        internal static string ResourceText298 =>
            ResourceManager.GetString(StringLookup.eb(0x4446), Culture);

        internal static string ResourceText299 =>
            ResourceManager.GetString(StringLookup.eb(0x44ae), Culture);

        internal static string ResourceText300 =>
            ResourceManager.GetString(StringLookup.eb(0x4514), Culture);

        internal static string ResourceText301 =>
            ResourceManager.GetString(StringLookup.eb(0x45da), Culture);

        internal static string ResourceText302 =>
            ResourceManager.GetString(StringLookup.eb(0x4674), Culture);

        internal static string ResourceText303 =>
            ResourceManager.GetString(StringLookup.eb(0x4710), Culture);

        internal static string ResourceText304 =>
            ResourceManager.GetString(StringLookup.eb(0x47a8), Culture);

        internal static string ResourceText305 =>
            ResourceManager.GetString(StringLookup.eb(0x4858), Culture);

        internal static string ResourceText306 =>
            ResourceManager.GetString(StringLookup.eb(0x48fa), Culture);

        internal static string ResourceText307 =>
            ResourceManager.GetString(StringLookup.eb(0x4920), Culture);

        internal static string ResourceText308 =>
            ResourceManager.GetString(StringLookup.eb(0x4962), Culture);

        internal static string ResourceText309 =>
            ResourceManager.GetString(StringLookup.eb(0x497a), Culture);

        internal static string ResourceText310 =>
            ResourceManager.GetString(StringLookup.eb(0x4990), Culture);

        internal static string ResourceText311 =>
            ResourceManager.GetString(StringLookup.eb(0x4a3c), Culture);

        internal static string ResourceText312 =>
            ResourceManager.GetString(StringLookup.eb(0x4a6e), Culture);

        internal static string ResourceText313 =>
            ResourceManager.GetString(StringLookup.eb(0x4acc), Culture);

        internal static string ResourceText314 =>
            ResourceManager.GetString(StringLookup.eb(0x4b48), Culture);

        internal static string ResourceText315 =>
            ResourceManager.GetString(StringLookup.eb(0x4ba6), Culture);

        internal static string ResourceText316 =>
            ResourceManager.GetString(StringLookup.eb(0x4c08), Culture);

        internal static string ResourceText317 =>
            ResourceManager.GetString(StringLookup.eb(0x4c94), Culture);

        internal static string ResourceText318 =>
            ResourceManager.GetString(StringLookup.eb(0x4cfa), Culture);

        internal static string ResourceText319 =>
            ResourceManager.GetString(StringLookup.eb(0x4d48), Culture);

        internal static string ResourceText320 =>
            ResourceManager.GetString(StringLookup.eb(0x4dca), Culture);

        internal static string ResourceText321 =>
            ResourceManager.GetString(StringLookup.eb(0x4dec), Culture);

        internal static string ResourceText322 =>
            ResourceManager.GetString(StringLookup.eb(0x4dfe), Culture);

        internal static string ResourceText323 =>
            ResourceManager.GetString(StringLookup.eb(0x4e18), Culture);

        internal static string ResourceText324 =>
            ResourceManager.GetString(StringLookup.eb(0x4e50), Culture);

        internal static string ResourceText325 =>
            ResourceManager.GetString(StringLookup.eb(0x4e8c), Culture);

        internal static string ResourceText326 =>
            ResourceManager.GetString(StringLookup.eb(0x4ede), Culture);

        internal static string ResourceText327 =>
            ResourceManager.GetString(StringLookup.eb(0x4f14), Culture);

        internal static string ResourceText328 =>
            ResourceManager.GetString(StringLookup.eb(0x4f4a), Culture);

        internal static string ResourceText329 =>
            ResourceManager.GetString(StringLookup.eb(0x4f62), Culture);

        internal static string ResourceText330 =>
            ResourceManager.GetString(StringLookup.eb(0x4f78), Culture);

        internal static string ResourceText331 =>
            ResourceManager.GetString(StringLookup.eb(0x4fca), Culture);

        internal static string ResourceText332 =>
            ResourceManager.GetString(StringLookup.eb(0x5012), Culture);

        internal static string ResourceText333 =>
            ResourceManager.GetString(StringLookup.eb(0x5048), Culture);

        internal static string ResourceText334 =>
            ResourceManager.GetString(StringLookup.eb(0x5072), Culture);

        internal static string ResourceText335 =>
            ResourceManager.GetString(StringLookup.eb(0x50aa), Culture);

        internal static string ResourceText336 =>
            ResourceManager.GetString(StringLookup.eb(0x50f4), Culture);

        internal static string ResourceText337 =>
            ResourceManager.GetString(StringLookup.eb(0x5126), Culture);

        internal static string ResourceText338 =>
            ResourceManager.GetString(StringLookup.eb(0x5170), Culture);

        internal static string ResourceText339 =>
            ResourceManager.GetString(StringLookup.eb(0x51a6), Culture);

        internal static string ResourceText340 =>
            ResourceManager.GetString(StringLookup.eb(0x51d0), Culture);

        internal static string ResourceText341 =>
            ResourceManager.GetString(StringLookup.eb(0x5218), Culture);

        internal static string ResourceText342 =>
            ResourceManager.GetString(StringLookup.eb(0x5236), Culture);

        internal static string ResourceText343 =>
            ResourceManager.GetString(StringLookup.eb(0x528a), Culture);

        internal static string ResourceText344 =>
            ResourceManager.GetString(StringLookup.eb(0x52c2), Culture);

        internal static string ResourceText345 =>
            ResourceManager.GetString(StringLookup.eb(0x531c), Culture);

        internal static string ResourceText346 =>
            ResourceManager.GetString(StringLookup.eb(0x5358), Culture);

        internal static string ResourceText347 =>
            ResourceManager.GetString(StringLookup.eb(0x5396), Culture);

        internal static string ResourceText348 =>
            ResourceManager.GetString(StringLookup.eb(0x53f8), Culture);

        internal static string ResourceText349 =>
            ResourceManager.GetString(StringLookup.eb(0x541a), Culture);

        internal static string ResourceText350 =>
            ResourceManager.GetString(StringLookup.eb(0x5440), Culture);

        internal static string ResourceText351 =>
            ResourceManager.GetString(StringLookup.eb(0x547a), Culture);

        internal static string ResourceText352 =>
            ResourceManager.GetString(StringLookup.eb(0x54bc), Culture);

        internal static string ResourceText353 =>
            ResourceManager.GetString(StringLookup.eb(0x54de), Culture);

        internal static string ResourceText354 =>
            ResourceManager.GetString(StringLookup.eb(0x5508), Culture);

        internal static string ResourceText355 =>
            ResourceManager.GetString(StringLookup.eb(0x551e), Culture);

        internal static string ResourceText356 =>
            ResourceManager.GetString(StringLookup.eb(0x5578), Culture);

        internal static string ResourceText357 =>
            ResourceManager.GetString(StringLookup.eb(0x55b0), Culture);

        internal static string ResourceText358 =>
            ResourceManager.GetString(StringLookup.eb(0x561a), Culture);

        internal static string ResourceText359 =>
            ResourceManager.GetString(StringLookup.eb(0x5654), Culture);

        internal static string ResourceText360 =>
            ResourceManager.GetString(StringLookup.eb(0x5678), Culture);

        internal static string ResourceText361 =>
            ResourceManager.GetString(StringLookup.eb(0x56a6), Culture);

        internal static string ResourceText362 =>
            ResourceManager.GetString(StringLookup.eb(0x56ea), Culture);

        internal static string ResourceText363 =>
            ResourceManager.GetString(StringLookup.eb(0x5738), Culture);

        internal static string ResourceText364 =>
            ResourceManager.GetString(StringLookup.eb(0x57b4), Culture);

        internal static string ResourceText365 =>
            ResourceManager.GetString(StringLookup.eb(0x57e2), Culture);

        internal static string ResourceText366 =>
            ResourceManager.GetString(StringLookup.eb(0x5804), Culture);

        internal static string ResourceText367 =>
            ResourceManager.GetString(StringLookup.eb(0x5832), Culture);

        internal static string ResourceText368 =>
            ResourceManager.GetString(StringLookup.eb(0x5872), Culture);

        internal static string ResourceText369 =>
            ResourceManager.GetString(StringLookup.eb(0x589e), Culture);

        internal static string ResourceText370 =>
            ResourceManager.GetString(StringLookup.eb(0x58ce), Culture);

        internal static string ResourceText371 =>
            ResourceManager.GetString(StringLookup.eb(0x58de), Culture);

        internal static string ResourceText372 =>
            ResourceManager.GetString(StringLookup.eb(0x5904), Culture);

        internal static string ResourceText373 =>
            ResourceManager.GetString(StringLookup.eb(0x5942), Culture);

        internal static string ResourceText374 =>
            ResourceManager.GetString(StringLookup.eb(0x5980), Culture);

        internal static string ResourceText375 =>
            ResourceManager.GetString(StringLookup.eb(0x59b6), Culture);

        internal static string ResourceText376 =>
            ResourceManager.GetString(StringLookup.eb(0x5a0c), Culture);

        internal static string ResourceText377 =>
            ResourceManager.GetString(StringLookup.eb(0x5a44), Culture);

        internal static string ResourceText378 =>
            ResourceManager.GetString(StringLookup.eb(0x5ad0), Culture);

        internal static string ResourceText379 =>
            ResourceManager.GetString(StringLookup.eb(0x5ae6), Culture);

        internal static string ResourceText380 =>
            ResourceManager.GetString(StringLookup.eb(0x5b08), Culture);

        internal static string ResourceText381 =>
            ResourceManager.GetString(StringLookup.eb(0x5b4a), Culture);

        internal static string ResourceText382 =>
            ResourceManager.GetString(StringLookup.eb(0x5bc4), Culture);

        internal static string ResourceText383 =>
            ResourceManager.GetString(StringLookup.eb(0x5bf8), Culture);

        internal static string ResourceText384 =>
            ResourceManager.GetString(StringLookup.eb(0x5c52), Culture);

        internal static string ResourceText385 =>
            ResourceManager.GetString(StringLookup.eb(0x5c98), Culture);

        internal static string ResourceText386 =>
            ResourceManager.GetString(StringLookup.eb(0x5cc2), Culture);

        internal static string ResourceText387 =>
            ResourceManager.GetString(StringLookup.eb(0x5ce0), Culture);

        internal static string ResourceText388 =>
            ResourceManager.GetString(StringLookup.eb(0x5d10), Culture);

        internal static string ResourceText389 =>
            ResourceManager.GetString(StringLookup.eb(0x5d4e), Culture);

        internal static string ResourceText390 =>
            ResourceManager.GetString(StringLookup.eb(0x5d7c), Culture);

        internal static string ResourceText391 =>
            ResourceManager.GetString(StringLookup.eb(0x5db6), Culture);

        internal static string ResourceText392 =>
            ResourceManager.GetString(StringLookup.eb(0x5e00), Culture);

        internal static string ResourceText393 =>
            ResourceManager.GetString(StringLookup.eb(0x5e26), Culture);

        internal static string ResourceText394 =>
            ResourceManager.GetString(StringLookup.eb(0x5e4c), Culture);

        internal static string ResourceText395 =>
            ResourceManager.GetString(StringLookup.eb(0x5e72), Culture);

        internal static string ResourceText396 =>
            ResourceManager.GetString(StringLookup.eb(0x5ec4), Culture);

        internal static string ResourceText397 =>
            ResourceManager.GetString(StringLookup.eb(0x5ee2), Culture);

        internal static string ResourceText398 =>
            ResourceManager.GetString(StringLookup.eb(0x5f46), Culture);

        internal static string ResourceText399 =>
            ResourceManager.GetString(StringLookup.eb(0x5f98), Culture);

        internal static string ResourceText400 =>
            ResourceManager.GetString(StringLookup.eb(0x5fc8), Culture);

        internal static string ResourceText401 =>
            ResourceManager.GetString(StringLookup.eb(0x5fe4), Culture);

        internal static string ResourceText402 =>
            ResourceManager.GetString(StringLookup.eb(0x6010), Culture);

        internal static string ResourceText403 =>
            ResourceManager.GetString(StringLookup.eb(0x602a), Culture);

        internal static string ResourceText404 =>
            ResourceManager.GetString(StringLookup.eb(0x608e), Culture);

        internal static string ResourceText405 =>
            ResourceManager.GetString(StringLookup.eb(0x60b8), Culture);

        internal static string ResourceText406 =>
            ResourceManager.GetString(StringLookup.eb(0x610c), Culture);

        internal static string ResourceText407 =>
            ResourceManager.GetString(StringLookup.eb(0x6134), Culture);

        internal static string ResourceText408 =>
            ResourceManager.GetString(StringLookup.eb(0x6184), Culture);

        internal static string ResourceText409 =>
            ResourceManager.GetString(StringLookup.eb(0x619e), Culture);

        internal static string ResourceText410 =>
            ResourceManager.GetString(StringLookup.eb(0x61fc), Culture);

        internal static string ResourceText411 =>
            ResourceManager.GetString(StringLookup.eb(0x6230), Culture);

        internal static string ResourceText412 =>
            ResourceManager.GetString(StringLookup.eb(0x625a), Culture);

        internal static string ResourceText413 =>
            ResourceManager.GetString(StringLookup.eb(0x628a), Culture);

        internal static string ResourceText414 =>
            ResourceManager.GetString(StringLookup.eb(0x62c4), Culture);

        internal static string ResourceText415 =>
            ResourceManager.GetString(StringLookup.eb(0x6320), Culture);

        internal static string ResourceText416 =>
            ResourceManager.GetString(StringLookup.eb(0x6386), Culture);

        internal static string ResourceText417 =>
            ResourceManager.GetString(StringLookup.eb(0x63cc), Culture);

        internal static string ResourceText418 =>
            ResourceManager.GetString(StringLookup.eb(0x63f4), Culture);

        internal static string ResourceText419 =>
            ResourceManager.GetString(StringLookup.eb(0x643a), Culture);

        internal static string ResourceText420 =>
            ResourceManager.GetString(StringLookup.eb(0x647c), Culture);

        internal static string ResourceText421 =>
            ResourceManager.GetString(StringLookup.eb(0x64a2), Culture);

        internal static string ResourceText422 =>
            ResourceManager.GetString(StringLookup.eb(0x64e6), Culture);

        internal static string ResourceText423 =>
            ResourceManager.GetString(StringLookup.eb(0x6518), Culture);

        internal static string ResourceText424 =>
            ResourceManager.GetString(StringLookup.eb(0x654a), Culture);

        internal static string ResourceText425 =>
            ResourceManager.GetString(StringLookup.eb(0x6570), Culture);

        internal static string ResourceText426 =>
            ResourceManager.GetString(StringLookup.eb(0x65c6), Culture);

        internal static string ResourceText427 =>
            ResourceManager.GetString(StringLookup.eb(0x6618), Culture);

        internal static string ResourceText428 =>
            ResourceManager.GetString(StringLookup.eb(0x665e), Culture);

        internal static string ResourceText429 =>
            ResourceManager.GetString(StringLookup.eb(0x6690), Culture);

        internal static string ResourceText430 =>
            ResourceManager.GetString(StringLookup.eb(0x66a4), Culture);

        internal static string ResourceText431 =>
            ResourceManager.GetString(StringLookup.eb(0x66ba), Culture);

        internal static string ResourceText432 =>
            ResourceManager.GetString(StringLookup.eb(0x66dc), Culture);

        internal static string ResourceText433 =>
            ResourceManager.GetString(StringLookup.eb(0x6714), Culture);

        internal static string ResourceText434 =>
            ResourceManager.GetString(StringLookup.eb(0x6752), Culture);

        internal static string ResourceText435 =>
            ResourceManager.GetString(StringLookup.eb(0x6780), Culture);

        internal static string ResourceText436 =>
            ResourceManager.GetString(StringLookup.eb(0x67aa), Culture);

        internal static string ResourceText437 =>
            ResourceManager.GetString(StringLookup.eb(0x67d8), Culture);

        internal static string ResourceText438 =>
            ResourceManager.GetString(StringLookup.eb(0x67ec), Culture);

        internal static string ResourceText439 =>
            ResourceManager.GetString(StringLookup.eb(0x6804), Culture);

        internal static string ResourceText440 =>
            ResourceManager.GetString(StringLookup.eb(0x6842), Culture);

        internal static string ResourceText441 =>
            ResourceManager.GetString(StringLookup.eb(0x68aa), Culture);

        internal static string ResourceText442 =>
            ResourceManager.GetString(StringLookup.eb(0x68ec), Culture);

        internal static string ResourceText443 =>
            ResourceManager.GetString(StringLookup.eb(0x69aa), Culture);

        internal static string ResourceText444 =>
            ResourceManager.GetString(StringLookup.eb(0x6a96), Culture);

        internal static string ResourceText445 =>
            ResourceManager.GetString(StringLookup.eb(0x6aea), Culture);

        internal static string ResourceText446 =>
            ResourceManager.GetString(StringLookup.eb(0x6b16), Culture);

        internal static string ResourceText447 =>
            ResourceManager.GetString(StringLookup.eb(0x6b48), Culture);

        internal static string ResourceText448 =>
            ResourceManager.GetString(StringLookup.eb(0x6b5e), Culture);

        internal static string ResourceText449 =>
            ResourceManager.GetString(StringLookup.eb(0x6bc4), Culture);

        internal static string ResourceText450 =>
            ResourceManager.GetString(StringLookup.eb(0x6bda), Culture);

        internal static string ResourceText451 =>
            ResourceManager.GetString(StringLookup.eb(0x6c38), Culture);

        internal static string ResourceText452 =>
            ResourceManager.GetString(StringLookup.eb(0x6c4e), Culture);

        internal static string ResourceText453 =>
            ResourceManager.GetString(StringLookup.eb(0x6cbc), Culture);

        internal static string ResourceText454 =>
            ResourceManager.GetString(StringLookup.eb(0x6d0c), Culture);

        internal static string ResourceText455 =>
            ResourceManager.GetString(StringLookup.eb(0x6d38), Culture);

        internal static string ResourceText456 =>
            ResourceManager.GetString(StringLookup.eb(0x6d58), Culture);

        internal static string ResourceText457 =>
            ResourceManager.GetString(StringLookup.eb(0x6dac), Culture);

        internal static string ResourceText458 =>
            ResourceManager.GetString(StringLookup.eb(0x6f54), Culture);

        internal static string ResourceText459 =>
            ResourceManager.GetString(StringLookup.eb(0x6f8a), Culture);

        internal static string ResourceText460 =>
            ResourceManager.GetString(StringLookup.eb(0x6fa0), Culture);

        internal static string ResourceText461 =>
            ResourceManager.GetString(StringLookup.eb(0x6fde), Culture);

        internal static string ResourceText462 =>
            ResourceManager.GetString(StringLookup.eb(0x707c), Culture);

        internal static string ResourceText463 =>
            ResourceManager.GetString(StringLookup.eb(0x709c), Culture);

        internal static string ResourceText464 =>
            ResourceManager.GetString(StringLookup.eb(0x70b2), Culture);

        internal static string ResourceText465 =>
            ResourceManager.GetString(StringLookup.eb(0x7112), Culture);

        internal static string ResourceText466 =>
            ResourceManager.GetString(StringLookup.eb(0x711c), Culture);

        internal static string ResourceText467 =>
            ResourceManager.GetString(StringLookup.eb(0x7132), Culture);

        internal static string ResourceText468 =>
            ResourceManager.GetString(StringLookup.eb(0x7172), Culture);

        internal static string ResourceText469 =>
            ResourceManager.GetString(StringLookup.eb(0x7196), Culture);

        internal static string ResourceText470 =>
            ResourceManager.GetString(StringLookup.eb(0x71b4), Culture);

        internal static string ResourceText471 =>
            ResourceManager.GetString(StringLookup.eb(0x71d8), Culture);

        internal static string ResourceText472 =>
            ResourceManager.GetString(StringLookup.eb(0x71fc), Culture);

        internal static string ResourceText473 =>
            ResourceManager.GetString(StringLookup.eb(0x7236), Culture);

        internal static string ResourceText474 =>
            ResourceManager.GetString(StringLookup.eb(0x7278), Culture);

        internal static string ResourceText475 =>
            ResourceManager.GetString(StringLookup.eb(0x72c0), Culture);

        internal static string ResourceText476 =>
            ResourceManager.GetString(StringLookup.eb(0x7326), Culture);

        internal static string ResourceText477 =>
            ResourceManager.GetString(StringLookup.eb(0x7378), Culture);

        internal static string ResourceText478 =>
            ResourceManager.GetString(StringLookup.eb(0x73da), Culture);

        internal static string ResourceText479 =>
            ResourceManager.GetString(StringLookup.eb(0x741a), Culture);

        internal static string ResourceText480 =>
            ResourceManager.GetString(StringLookup.eb(0x7470), Culture);

        internal static string ResourceText481 =>
            ResourceManager.GetString(StringLookup.eb(0x74e4), Culture);

        internal static string ResourceText482 =>
            ResourceManager.GetString(StringLookup.eb(0x7526), Culture);

        internal static string ResourceText483 =>
            ResourceManager.GetString(StringLookup.eb(0x7584), Culture);

        internal static string ResourceText484 =>
            ResourceManager.GetString(StringLookup.eb(0x75ee), Culture);

        internal static string ResourceText485 =>
            ResourceManager.GetString(StringLookup.eb(0x7664), Culture);

        internal static string ResourceText486 =>
            ResourceManager.GetString(StringLookup.eb(0x769c), Culture);

        internal static string ResourceText487 =>
            ResourceManager.GetString(StringLookup.eb(0x76f0), Culture);

        internal static string ResourceText488 =>
            ResourceManager.GetString(StringLookup.eb(0x7730), Culture);

        internal static string ResourceText489 =>
            ResourceManager.GetString(StringLookup.eb(0x7748), Culture);

        internal static string ResourceText490 =>
            ResourceManager.GetString(StringLookup.eb(0x775c), Culture);

        internal static string ResourceText491 =>
            ResourceManager.GetString(StringLookup.eb(0x7792), Culture);

        internal static string ResourceText492 =>
            ResourceManager.GetString(StringLookup.eb(0x77da), Culture);

        internal static string ResourceText493 =>
            ResourceManager.GetString(StringLookup.eb(0x7810), Culture);

        internal static string ResourceText494 =>
            ResourceManager.GetString(StringLookup.eb(0x784e), Culture);

        internal static string ResourceText495 =>
            ResourceManager.GetString(StringLookup.eb(0x7888), Culture);

        internal static string ResourceText496 =>
            ResourceManager.GetString(StringLookup.eb(0x78b4), Culture);

        internal static string ResourceText497 =>
            ResourceManager.GetString(StringLookup.eb(0x791c), Culture);

        internal static string ResourceText498 =>
            ResourceManager.GetString(StringLookup.eb(0x7978), Culture);

        internal static string ResourceText499 =>
            ResourceManager.GetString(StringLookup.eb(0x79ec), Culture);

        internal static string ResourceText500 =>
            ResourceManager.GetString(StringLookup.eb(0x7a40), Culture);

        internal static string ResourceText501 =>
            ResourceManager.GetString(StringLookup.eb(0x7a7c), Culture);

        internal static string ResourceText502 =>
            ResourceManager.GetString(StringLookup.eb(0x7acc), Culture);

        internal static string ResourceText503 =>
            ResourceManager.GetString(StringLookup.eb(0x7b0a), Culture);

        internal static string ResourceText504 =>
            ResourceManager.GetString(StringLookup.eb(0x7b7e), Culture);

        internal static string ResourceText505 =>
            ResourceManager.GetString(StringLookup.eb(0x7bbc), Culture);

        internal static string ResourceText506 =>
            ResourceManager.GetString(StringLookup.eb(0x7c10), Culture);

        internal static string ResourceText507 =>
            ResourceManager.GetString(StringLookup.eb(0x7c80), Culture);

        internal static string ResourceText508 =>
            ResourceManager.GetString(StringLookup.eb(0x7d06), Culture);

        internal static string ResourceText509 =>
            ResourceManager.GetString(StringLookup.eb(0x7d94), Culture);

        internal static string ResourceText510 =>
            ResourceManager.GetString(StringLookup.eb(0x7ddc), Culture);

        internal static string ResourceText511 =>
            ResourceManager.GetString(StringLookup.eb(0x7e40), Culture);

        internal static string ResourceText512 =>
            ResourceManager.GetString(StringLookup.eb(0x7e86), Culture);

        internal static string ResourceText513 =>
            ResourceManager.GetString(StringLookup.eb(0x7edc), Culture);

        internal static string ResourceText514 =>
            ResourceManager.GetString(StringLookup.eb(0x7f4a), Culture);

        internal static string ResourceText515 =>
            ResourceManager.GetString(StringLookup.eb(0x7f9a), Culture);

        internal static string ResourceText516 =>
            ResourceManager.GetString(StringLookup.eb(0x7ffe), Culture);

        internal static string ResourceText517 =>
            ResourceManager.GetString(StringLookup.eb(0x8096), Culture);

        internal static string ResourceText518 =>
            ResourceManager.GetString(StringLookup.eb(0x80da), Culture);

        internal static string ResourceText519 =>
            ResourceManager.GetString(StringLookup.eb(0x8140), Culture);

        internal static string ResourceText520 =>
            ResourceManager.GetString(StringLookup.eb(0x8180), Culture);

        internal static string ResourceText521 =>
            ResourceManager.GetString(StringLookup.eb(0x81c0), Culture);

        internal static string ResourceText522 =>
            ResourceManager.GetString(StringLookup.eb(0x8216), Culture);

        internal static string ResourceText523 =>
            ResourceManager.GetString(StringLookup.eb(0x8278), Culture);

        internal static string ResourceText524 =>
            ResourceManager.GetString(StringLookup.eb(0x82f4), Culture);

        internal static string ResourceText525 =>
            ResourceManager.GetString(StringLookup.eb(0x8330), Culture);

        internal static string ResourceText526 =>
            ResourceManager.GetString(StringLookup.eb(0x8372), Culture);

        internal static string ResourceText527 =>
            ResourceManager.GetString(StringLookup.eb(0x83dc), Culture);

        internal static string ResourceText528 =>
            ResourceManager.GetString(StringLookup.eb(0x83fe), Culture);

        internal static string ResourceText529 =>
            ResourceManager.GetString(StringLookup.eb(0x8434), Culture);

        internal static string ResourceText530 =>
            ResourceManager.GetString(StringLookup.eb(0x846e), Culture);

        internal static string ResourceText531 =>
            ResourceManager.GetString(StringLookup.eb(0x84d8), Culture);

        internal static string ResourceText532 =>
            ResourceManager.GetString(StringLookup.eb(0x850a), Culture);

        internal static string ResourceText533 =>
            ResourceManager.GetString(StringLookup.eb(0x85ee), Culture);

        internal static string ResourceText534 =>
            ResourceManager.GetString(StringLookup.eb(0x8618), Culture);

        internal static string ResourceText535 =>
            ResourceManager.GetString(StringLookup.eb(0x8624), Culture);

        internal static string ResourceText536 =>
            ResourceManager.GetString(StringLookup.eb(0x879c), Culture);

        internal static string ResourceText537 =>
            ResourceManager.GetString(StringLookup.eb(0x88d2), Culture);

        internal static string ResourceText538 =>
            ResourceManager.GetString(StringLookup.eb(0x894a), Culture);

        internal static string ResourceText539 =>
            ResourceManager.GetString(StringLookup.eb(0x8a0c), Culture);

        internal static string ResourceText540 =>
            ResourceManager.GetString(StringLookup.eb(0x8a3e), Culture);

        internal static string ResourceText541 =>
            ResourceManager.GetString(StringLookup.eb(0x8a92), Culture);

        internal static string ResourceText542 =>
            ResourceManager.GetString(StringLookup.eb(0x8af0), Culture);

        internal static string ResourceText543 =>
            ResourceManager.GetString(StringLookup.eb(0x8b34), Culture);

        internal static string ResourceText544 =>
            ResourceManager.GetString(StringLookup.eb(0x8baa), Culture);

        internal static string ResourceText545 =>
            ResourceManager.GetString(StringLookup.eb(0x8bd4), Culture);

        internal static string ResourceText546 =>
            ResourceManager.GetString(StringLookup.eb(0x8c1a), Culture);

        internal static string ResourceText547 =>
            ResourceManager.GetString(StringLookup.eb(0x8c3c), Culture);

        internal static string ResourceText548 =>
            ResourceManager.GetString(StringLookup.eb(0x8c86), Culture);

        internal static string ResourceText549 =>
            ResourceManager.GetString(StringLookup.eb(0x8cca), Culture);

        internal static string ResourceText550 =>
            ResourceManager.GetString(StringLookup.eb(0x8d08), Culture);

        internal static string ResourceText551 =>
            ResourceManager.GetString(StringLookup.eb(0x8d54), Culture);

        internal static string ResourceText552 =>
            ResourceManager.GetString(StringLookup.eb(0x8d9a), Culture);

        internal static string ResourceText553 =>
            ResourceManager.GetString(StringLookup.eb(0x8dde), Culture);

        internal static string ResourceText554 =>
            ResourceManager.GetString(StringLookup.eb(0x8e3c), Culture);

        internal static string ResourceText555 =>
            ResourceManager.GetString(StringLookup.eb(0x8e92), Culture);

        internal static string ResourceText556 =>
            ResourceManager.GetString(StringLookup.eb(0x8ed0), Culture);

        internal static string ResourceText557 =>
            ResourceManager.GetString(StringLookup.eb(0x8f36), Culture);

        internal static string ResourceText558 =>
            ResourceManager.GetString(StringLookup.eb(0x8f94), Culture);

        internal static string ResourceText559 =>
            ResourceManager.GetString(StringLookup.eb(0x8ff6), Culture);

        internal static string ResourceText560 =>
            ResourceManager.GetString(StringLookup.eb(0x9040), Culture);

        internal static string ResourceText561 =>
            ResourceManager.GetString(StringLookup.eb(0x9088), Culture);

        internal static string ResourceText562 =>
            ResourceManager.GetString(StringLookup.eb(0x90dc), Culture);

        internal static string ResourceText563 =>
            ResourceManager.GetString(StringLookup.eb(0x9182), Culture);

        internal static string ResourceText564 =>
            ResourceManager.GetString(StringLookup.eb(0x9236), Culture);

        internal static string ResourceText565 =>
            ResourceManager.GetString(StringLookup.eb(0x9298), Culture);

        internal static string ResourceText566 =>
            ResourceManager.GetString(StringLookup.eb(0x92c2), Culture);

        internal static string ResourceText567 =>
            ResourceManager.GetString(StringLookup.eb(0x92ec), Culture);

        internal static string ResourceText568 =>
            ResourceManager.GetString(StringLookup.eb(0x9328), Culture);

        internal static string ResourceText569 =>
            ResourceManager.GetString(StringLookup.eb(0x93c2), Culture);

        internal static string ResourceText570 =>
            ResourceManager.GetString(StringLookup.eb(0x9406), Culture);

        internal static string ResourceText571 =>
            ResourceManager.GetString(StringLookup.eb(0x9454), Culture);

        internal static string ResourceText572 =>
            ResourceManager.GetString(StringLookup.eb(0x9488), Culture);

        internal static string ResourceText573 =>
            ResourceManager.GetString(StringLookup.eb(0x94d0), Culture);

        internal static string ResourceText574 =>
            ResourceManager.GetString(StringLookup.eb(0x9518), Culture);

        internal static string ResourceText575 =>
            ResourceManager.GetString(StringLookup.eb(0x9540), Culture);

        internal static string ResourceText576 =>
            ResourceManager.GetString(StringLookup.eb(0x9566), Culture);

        internal static string ResourceText577 =>
            ResourceManager.GetString(StringLookup.eb(0x95b2), Culture);

        internal static string ResourceText578 =>
            ResourceManager.GetString(StringLookup.eb(0x95d6), Culture);

        internal static string ResourceText579 =>
            ResourceManager.GetString(StringLookup.eb(0x95f6), Culture);

        internal static string ResourceText580 =>
            ResourceManager.GetString(StringLookup.eb(0x9652), Culture);

        internal static string ResourceText581 =>
            ResourceManager.GetString(StringLookup.eb(0x969a), Culture);

        internal static string ResourceText582 =>
            ResourceManager.GetString(StringLookup.eb(0x96c4), Culture);

        internal static string ResourceText583 =>
            ResourceManager.GetString(StringLookup.eb(0x96f2), Culture);

        internal static string ResourceText584 =>
            ResourceManager.GetString(StringLookup.eb(0x9730), Culture);

        internal static string ResourceText585 =>
            ResourceManager.GetString(StringLookup.eb(0x975c), Culture);

        internal static string ResourceText586 =>
            ResourceManager.GetString(StringLookup.eb(0x9786), Culture);

        internal static string ResourceText587 =>
            ResourceManager.GetString(StringLookup.eb(0x97f4), Culture);

        internal static string ResourceText588 =>
            ResourceManager.GetString(StringLookup.eb(0x9832), Culture);

        internal static string ResourceText589 =>
            ResourceManager.GetString(StringLookup.eb(0x9872), Culture);

        internal static string ResourceText590 =>
            ResourceManager.GetString(StringLookup.eb(0x98a0), Culture);

        internal static string ResourceText591 =>
            ResourceManager.GetString(StringLookup.eb(0x98e6), Culture);

        internal static string ResourceText592 =>
            ResourceManager.GetString(StringLookup.eb(0x992e), Culture);

        internal static string ResourceText593 =>
            ResourceManager.GetString(StringLookup.eb(0x996c), Culture);

        internal static string ResourceText594 =>
            ResourceManager.GetString(StringLookup.eb(0x99ca), Culture);

        internal static string ResourceText595 =>
            ResourceManager.GetString(StringLookup.eb(0x9a10), Culture);

        internal static string ResourceText596 =>
            ResourceManager.GetString(StringLookup.eb(0x9a48), Culture);

        internal static string ResourceText597 =>
            ResourceManager.GetString(StringLookup.eb(0x9a58), Culture);
    }
}
