using System;
using System.Xml.Serialization;

namespace Pribero.Compiler.DataModel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pribero.com/pco_os/isai/ixml")]
    public enum ISAI_VarUoMT
    {
        [System.Xml.Serialization.XmlEnumAttribute("0")]
        Item0 = 0,

        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1 = 1,

        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2 = 2,

        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Item3 = 3,

        [System.Xml.Serialization.XmlEnumAttribute("4")]
        Item4 = 4,

        [System.Xml.Serialization.XmlEnumAttribute("5")]
        Item5 = 5,

        [System.Xml.Serialization.XmlEnumAttribute("6")]
        Item6 = 6,

        [System.Xml.Serialization.XmlEnumAttribute("7")]
        Item7 = 7,

        [System.Xml.Serialization.XmlEnumAttribute("8")]
        Item8 = 8,

        [System.Xml.Serialization.XmlEnumAttribute("9")]
        Item9 = 9,

        [System.Xml.Serialization.XmlEnumAttribute("10")]
        Item10 = 10,

        [System.Xml.Serialization.XmlEnumAttribute("11")]
        Item11 = 11,

        [System.Xml.Serialization.XmlEnumAttribute("12")]
        Item12 = 12,

        [System.Xml.Serialization.XmlEnumAttribute("13")]
        Item13 = 13,

        [System.Xml.Serialization.XmlEnumAttribute("14")]
        Item14 = 14,

        [System.Xml.Serialization.XmlEnumAttribute("15")]
        Item15 = 15,

        [System.Xml.Serialization.XmlEnumAttribute("16")]
        Item16 = 16,

        [System.Xml.Serialization.XmlEnumAttribute("17")]
        Item17 = 17,

        [System.Xml.Serialization.XmlEnumAttribute("18")]
        Item18 = 18,

        [System.Xml.Serialization.XmlEnumAttribute("19")]
        Item19 = 19,

        [System.Xml.Serialization.XmlEnumAttribute("20")]
        Item20 = 20,

        [System.Xml.Serialization.XmlEnumAttribute("21")]
        Item21 = 21,

        [System.Xml.Serialization.XmlEnumAttribute("22")]
        Item22 = 22,

        [System.Xml.Serialization.XmlEnumAttribute("23")]
        Item23 = 23,

        [System.Xml.Serialization.XmlEnumAttribute("24")]
        Item24 = 24,

        [System.Xml.Serialization.XmlEnumAttribute("25")]
        Item25 = 25,

        [System.Xml.Serialization.XmlEnumAttribute("26")]
        Item26 = 26,

        [System.Xml.Serialization.XmlEnumAttribute("27")]
        Item27 = 27,

        [System.Xml.Serialization.XmlEnumAttribute("28")]
        Item28 = 28,

        [System.Xml.Serialization.XmlEnumAttribute("29")]
        Item29 = 29,

        [System.Xml.Serialization.XmlEnumAttribute("30")]
        Item30 = 30,

        [System.Xml.Serialization.XmlEnumAttribute("31")]
        Item31 = 31,

        [System.Xml.Serialization.XmlEnumAttribute("32")]
        Item32 = 32,

        [System.Xml.Serialization.XmlEnumAttribute("33")]
        Item33 = 33,

        [System.Xml.Serialization.XmlEnumAttribute("34")]
        Item34 = 34,

        [System.Xml.Serialization.XmlEnumAttribute("35")]
        Item35 = 35,

        [System.Xml.Serialization.XmlEnumAttribute("36")]
        Item36 = 36,

        [System.Xml.Serialization.XmlEnumAttribute("37")]
        Item37 = 37,

        [System.Xml.Serialization.XmlEnumAttribute("38")]
        Item38 = 38,

        [System.Xml.Serialization.XmlEnumAttribute("39")]
        Item39 = 39,

        [System.Xml.Serialization.XmlEnumAttribute("40")]
        Item40 = 40,

        [System.Xml.Serialization.XmlEnumAttribute("41")]
        Item41 = 41,

        [System.Xml.Serialization.XmlEnumAttribute("42")]
        Item42 = 42,

        [System.Xml.Serialization.XmlEnumAttribute("43")]
        Item43 = 43,

        [System.Xml.Serialization.XmlEnumAttribute("44")]
        Item44 = 44,

        [System.Xml.Serialization.XmlEnumAttribute("45")]
        Item45 = 45,

        [System.Xml.Serialization.XmlEnumAttribute("46")]
        Item46 = 46,

        [System.Xml.Serialization.XmlEnumAttribute("47")]
        Item47 = 47,

        [System.Xml.Serialization.XmlEnumAttribute("48")]
        Item48 = 48,

        [System.Xml.Serialization.XmlEnumAttribute("49")]
        Item49 = 49,

        [System.Xml.Serialization.XmlEnumAttribute("50")]
        Item50 = 50,

        [System.Xml.Serialization.XmlEnumAttribute("51")]
        Item51 = 51,

        [System.Xml.Serialization.XmlEnumAttribute("52")]
        Item52 = 52,

        [System.Xml.Serialization.XmlEnumAttribute("53")]
        Item53 = 53,

        [System.Xml.Serialization.XmlEnumAttribute("54")]
        Item54 = 54,

        [System.Xml.Serialization.XmlEnumAttribute("55")]
        Item55 = 55,

        [System.Xml.Serialization.XmlEnumAttribute("56")]
        Item56 = 56,

        [System.Xml.Serialization.XmlEnumAttribute("57")]
        Item57 = 57,

        [System.Xml.Serialization.XmlEnumAttribute("58")]
        Item58 = 58,

        [System.Xml.Serialization.XmlEnumAttribute("59")]
        Item59 = 59,

        [System.Xml.Serialization.XmlEnumAttribute("60")]
        Item60 = 60,

        [System.Xml.Serialization.XmlEnumAttribute("61")]
        Item61 = 61,

        [System.Xml.Serialization.XmlEnumAttribute("62")]
        Item62 = 62,

        [System.Xml.Serialization.XmlEnumAttribute("63")]
        Item63 = 63,

        [System.Xml.Serialization.XmlEnumAttribute("64")]
        Item64 = 64,

        [System.Xml.Serialization.XmlEnumAttribute("65")]
        Item65 = 65,

        [System.Xml.Serialization.XmlEnumAttribute("66")]
        Item66 = 66,

        [System.Xml.Serialization.XmlEnumAttribute("67")]
        Item67 = 67,

        [System.Xml.Serialization.XmlEnumAttribute("68")]
        Item68 = 68,

        [System.Xml.Serialization.XmlEnumAttribute("69")]
        Item69 = 69,

        [System.Xml.Serialization.XmlEnumAttribute("70")]
        Item70 = 70,

        [System.Xml.Serialization.XmlEnumAttribute("71")]
        Item71 = 71,

        [System.Xml.Serialization.XmlEnumAttribute("72")]
        Item72 = 72,

        [System.Xml.Serialization.XmlEnumAttribute("73")]
        Item73 = 73,

        [System.Xml.Serialization.XmlEnumAttribute("74")]
        Item74 = 74,

        [System.Xml.Serialization.XmlEnumAttribute("75")]
        Item75 = 75,

        [System.Xml.Serialization.XmlEnumAttribute("76")]
        Item76 = 76,

        [System.Xml.Serialization.XmlEnumAttribute("77")]
        Item77 = 77,

        [System.Xml.Serialization.XmlEnumAttribute("78")]
        Item78 = 78,

        [System.Xml.Serialization.XmlEnumAttribute("79")]
        Item79 = 79,

        [System.Xml.Serialization.XmlEnumAttribute("80")]
        Item80 = 80,

        [System.Xml.Serialization.XmlEnumAttribute("81")]
        Item81 = 81,

        [System.Xml.Serialization.XmlEnumAttribute("82")]
        Item82 = 82,

        [System.Xml.Serialization.XmlEnumAttribute("83")]
        Item83 = 83,

        [System.Xml.Serialization.XmlEnumAttribute("84")]
        Item84 = 84,

        [System.Xml.Serialization.XmlEnumAttribute("85")]
        Item85 = 85,

        [System.Xml.Serialization.XmlEnumAttribute("86")]
        Item86 = 86,

        [System.Xml.Serialization.XmlEnumAttribute("87")]
        Item87 = 87,

        [System.Xml.Serialization.XmlEnumAttribute("88")]
        Item88 = 88,

        [System.Xml.Serialization.XmlEnumAttribute("89")]
        Item89 = 89,

        [System.Xml.Serialization.XmlEnumAttribute("90")]
        Item90 = 90,

        [System.Xml.Serialization.XmlEnumAttribute("91")]
        Item91 = 91,

        [System.Xml.Serialization.XmlEnumAttribute("92")]
        Item92 = 92,

        [System.Xml.Serialization.XmlEnumAttribute("93")]
        Item93 = 93,

        [System.Xml.Serialization.XmlEnumAttribute("94")]
        Item94 = 94,

        [System.Xml.Serialization.XmlEnumAttribute("95")]
        Item95 = 95,

        [System.Xml.Serialization.XmlEnumAttribute("96")]
        Item96 = 96,

        [System.Xml.Serialization.XmlEnumAttribute("97")]
        Item97 = 97,

        [System.Xml.Serialization.XmlEnumAttribute("98")]
        Item98 = 98,

        [System.Xml.Serialization.XmlEnumAttribute("99")]
        Item99 = 99,

        [System.Xml.Serialization.XmlEnumAttribute("100")]
        Item100 = 100,

        [System.Xml.Serialization.XmlEnumAttribute("101")]
        Item101 = 101,

        [System.Xml.Serialization.XmlEnumAttribute("102")]
        Item102 = 102,

        [System.Xml.Serialization.XmlEnumAttribute("103")]
        Item103 = 103,

        [System.Xml.Serialization.XmlEnumAttribute("104")]
        Item104 = 104,

        [System.Xml.Serialization.XmlEnumAttribute("105")]
        Item105 = 105,

        [System.Xml.Serialization.XmlEnumAttribute("106")]
        Item106 = 106,

        [System.Xml.Serialization.XmlEnumAttribute("107")]
        Item107 = 107,

        [System.Xml.Serialization.XmlEnumAttribute("108")]
        Item108 = 108,

        [System.Xml.Serialization.XmlEnumAttribute("109")]
        Item109 = 109,

        [System.Xml.Serialization.XmlEnumAttribute("110")]
        Item110 = 110,

        [System.Xml.Serialization.XmlEnumAttribute("111")]
        Item111 = 111,

        [System.Xml.Serialization.XmlEnumAttribute("112")]
        Item112 = 112,

        [System.Xml.Serialization.XmlEnumAttribute("113")]
        Item113 = 113,

        [System.Xml.Serialization.XmlEnumAttribute("114")]
        Item114 = 114,

        [System.Xml.Serialization.XmlEnumAttribute("115")]
        Item115 = 115,

        [System.Xml.Serialization.XmlEnumAttribute("116")]
        Item116 = 116,

        [System.Xml.Serialization.XmlEnumAttribute("117")]
        Item117 = 117,

        [System.Xml.Serialization.XmlEnumAttribute("118")]
        Item118 = 118,

        [System.Xml.Serialization.XmlEnumAttribute("119")]
        Item119 = 119,

        [System.Xml.Serialization.XmlEnumAttribute("120")]
        Item120 = 120,

        [System.Xml.Serialization.XmlEnumAttribute("121")]
        Item121 = 121,

        [System.Xml.Serialization.XmlEnumAttribute("122")]
        Item122 = 122,

        [System.Xml.Serialization.XmlEnumAttribute("123")]
        Item123 = 123,

        [System.Xml.Serialization.XmlEnumAttribute("124")]
        Item124 = 124,

        [System.Xml.Serialization.XmlEnumAttribute("125")]
        Item125 = 125,

        [System.Xml.Serialization.XmlEnumAttribute("126")]
        Item126 = 126,

        [System.Xml.Serialization.XmlEnumAttribute("127")]
        Item127 = 127,

        [System.Xml.Serialization.XmlEnumAttribute("128")]
        Item128 = 128,

        [System.Xml.Serialization.XmlEnumAttribute("129")]
        Item129 = 129,

        [System.Xml.Serialization.XmlEnumAttribute("130")]
        Item130 = 130,

        [System.Xml.Serialization.XmlEnumAttribute("131")]
        Item131 = 131,

        [System.Xml.Serialization.XmlEnumAttribute("132")]
        Item132 = 132,

        [System.Xml.Serialization.XmlEnumAttribute("133")]
        Item133 = 133,

        [System.Xml.Serialization.XmlEnumAttribute("134")]
        Item134 = 134,

        [System.Xml.Serialization.XmlEnumAttribute("135")]
        Item135 = 135,

        [System.Xml.Serialization.XmlEnumAttribute("136")]
        Item136 = 136,

        [System.Xml.Serialization.XmlEnumAttribute("137")]
        Item137 = 137,

        [System.Xml.Serialization.XmlEnumAttribute("138")]
        Item138 = 138,

        [System.Xml.Serialization.XmlEnumAttribute("139")]
        Item139 = 139,

        [System.Xml.Serialization.XmlEnumAttribute("140")]
        Item140 = 140,

        [System.Xml.Serialization.XmlEnumAttribute("141")]
        Item141 = 141,

        [System.Xml.Serialization.XmlEnumAttribute("142")]
        Item142 = 142,

        [System.Xml.Serialization.XmlEnumAttribute("143")]
        Item143 = 143,

        [System.Xml.Serialization.XmlEnumAttribute("144")]
        Item144 = 144,

        [System.Xml.Serialization.XmlEnumAttribute("145")]
        Item145 = 145,

        [System.Xml.Serialization.XmlEnumAttribute("146")]
        Item146 = 146,

        [System.Xml.Serialization.XmlEnumAttribute("147")]
        Item147 = 147,

        [System.Xml.Serialization.XmlEnumAttribute("148")]
        Item148 = 148,

        [System.Xml.Serialization.XmlEnumAttribute("149")]
        Item149 = 149,

        [System.Xml.Serialization.XmlEnumAttribute("150")]
        Item150 = 150,

        [System.Xml.Serialization.XmlEnumAttribute("151")]
        Item151 = 151,

        [System.Xml.Serialization.XmlEnumAttribute("152")]
        Item152 = 152,

        [System.Xml.Serialization.XmlEnumAttribute("153")]
        Item153 = 153,

        [System.Xml.Serialization.XmlEnumAttribute("154")]
        Item154 = 154,

        [System.Xml.Serialization.XmlEnumAttribute("155")]
        Item155 = 155,

        [System.Xml.Serialization.XmlEnumAttribute("156")]
        Item156 = 156,

        [System.Xml.Serialization.XmlEnumAttribute("157")]
        Item157 = 157,

        [System.Xml.Serialization.XmlEnumAttribute("158")]
        Item158 = 158,

        [System.Xml.Serialization.XmlEnumAttribute("159")]
        Item159 = 159,

        [System.Xml.Serialization.XmlEnumAttribute("160")]
        Item160 = 160,

        [System.Xml.Serialization.XmlEnumAttribute("161")]
        Item161 = 161,

        [System.Xml.Serialization.XmlEnumAttribute("162")]
        Item162 = 162,

        [System.Xml.Serialization.XmlEnumAttribute("163")]
        Item163 = 163,

        [System.Xml.Serialization.XmlEnumAttribute("164")]
        Item164 = 164,

        [System.Xml.Serialization.XmlEnumAttribute("165")]
        Item165 = 165,

        [System.Xml.Serialization.XmlEnumAttribute("166")]
        Item166 = 166,

        [System.Xml.Serialization.XmlEnumAttribute("167")]
        Item167 = 167,

        [System.Xml.Serialization.XmlEnumAttribute("168")]
        Item168 = 168,

        [System.Xml.Serialization.XmlEnumAttribute("169")]
        Item169 = 169,

        [System.Xml.Serialization.XmlEnumAttribute("170")]
        Item170 = 170,

        [System.Xml.Serialization.XmlEnumAttribute("171")]
        Item171 = 171,

        [System.Xml.Serialization.XmlEnumAttribute("172")]
        Item172 = 172,

        [System.Xml.Serialization.XmlEnumAttribute("173")]
        Item173 = 173,

        [System.Xml.Serialization.XmlEnumAttribute("174")]
        Item174 = 174,

        [System.Xml.Serialization.XmlEnumAttribute("175")]
        Item175 = 175,

        [System.Xml.Serialization.XmlEnumAttribute("176")]
        Item176 = 176,

        [System.Xml.Serialization.XmlEnumAttribute("177")]
        Item177 = 177,

        [System.Xml.Serialization.XmlEnumAttribute("178")]
        Item178 = 178,

        [System.Xml.Serialization.XmlEnumAttribute("179")]
        Item179 = 179,

        [System.Xml.Serialization.XmlEnumAttribute("180")]
        Item180 = 180,

        [System.Xml.Serialization.XmlEnumAttribute("181")]
        Item181 = 181,

        [System.Xml.Serialization.XmlEnumAttribute("182")]
        Item182 = 182,

        [System.Xml.Serialization.XmlEnumAttribute("183")]
        Item183 = 183,

        [System.Xml.Serialization.XmlEnumAttribute("184")]
        Item184 = 184,

        [System.Xml.Serialization.XmlEnumAttribute("185")]
        Item185 = 185,

        [System.Xml.Serialization.XmlEnumAttribute("186")]
        Item186 = 186,

        [System.Xml.Serialization.XmlEnumAttribute("187")]
        Item187 = 187,

        [System.Xml.Serialization.XmlEnumAttribute("188")]
        Item188 = 188,

        [System.Xml.Serialization.XmlEnumAttribute("189")]
        Item189 = 189,

        [System.Xml.Serialization.XmlEnumAttribute("190")]
        Item190 = 190,

        [System.Xml.Serialization.XmlEnumAttribute("191")]
        Item191 = 191,

        [System.Xml.Serialization.XmlEnumAttribute("192")]
        Item192 = 192,

        [System.Xml.Serialization.XmlEnumAttribute("193")]
        Item193 = 193,

        [System.Xml.Serialization.XmlEnumAttribute("194")]
        Item194 = 194,

        [System.Xml.Serialization.XmlEnumAttribute("195")]
        Item195 = 195,

        [System.Xml.Serialization.XmlEnumAttribute("196")]
        Item196 = 196,

        [System.Xml.Serialization.XmlEnumAttribute("197")]
        Item197 = 197,

        [System.Xml.Serialization.XmlEnumAttribute("198")]
        Item198 = 198,

        [System.Xml.Serialization.XmlEnumAttribute("199")]
        Item199 = 199,

        [System.Xml.Serialization.XmlEnumAttribute("200")]
        Item200 = 200,

        [System.Xml.Serialization.XmlEnumAttribute("201")]
        Item201 = 201,

        [System.Xml.Serialization.XmlEnumAttribute("202")]
        Item202 = 202,

        [System.Xml.Serialization.XmlEnumAttribute("203")]
        Item203 = 203,

        [System.Xml.Serialization.XmlEnumAttribute("204")]
        Item204 = 204,

        [System.Xml.Serialization.XmlEnumAttribute("205")]
        Item205 = 205,

        [System.Xml.Serialization.XmlEnumAttribute("206")]
        Item206 = 206,

        [System.Xml.Serialization.XmlEnumAttribute("207")]
        Item207 = 207,

        [System.Xml.Serialization.XmlEnumAttribute("208")]
        Item208 = 208,

        [System.Xml.Serialization.XmlEnumAttribute("209")]
        Item209 = 209,

        [System.Xml.Serialization.XmlEnumAttribute("210")]
        Item210 = 210,

        [System.Xml.Serialization.XmlEnumAttribute("351")]
        Item351 = 351,

        [System.Xml.Serialization.XmlEnumAttribute("352")]
        Item352 = 352,

        [System.Xml.Serialization.XmlEnumAttribute("353")]
        Item353 = 353,

        [System.Xml.Serialization.XmlEnumAttribute("354")]
        Item354 = 354,

        [System.Xml.Serialization.XmlEnumAttribute("355")]
        Item355 = 355,

        [System.Xml.Serialization.XmlEnumAttribute("356")]
        Item356 = 356,

        [System.Xml.Serialization.XmlEnumAttribute("357")]
        Item357 = 357,

        [System.Xml.Serialization.XmlEnumAttribute("358")]
        Item358 = 358,

        [System.Xml.Serialization.XmlEnumAttribute("359")]
        Item359 = 359,

        [System.Xml.Serialization.XmlEnumAttribute("360")]
        Item360 = 360,

        [System.Xml.Serialization.XmlEnumAttribute("361")]
        Item361 = 361,

        [System.Xml.Serialization.XmlEnumAttribute("362")]
        Item362 = 362,

        [System.Xml.Serialization.XmlEnumAttribute("363")]
        Item363 = 363,

        [System.Xml.Serialization.XmlEnumAttribute("364")]
        Item364 = 364,

        [System.Xml.Serialization.XmlEnumAttribute("365")]
        Item365 = 365,

        [System.Xml.Serialization.XmlEnumAttribute("366")]
        Item366 = 366,

        [System.Xml.Serialization.XmlEnumAttribute("367")]
        Item367 = 367,

        [System.Xml.Serialization.XmlEnumAttribute("368")]
        Item368 = 368,

        [System.Xml.Serialization.XmlEnumAttribute("369")]
        Item369 = 369,

        [System.Xml.Serialization.XmlEnumAttribute("370")]
        Item370 = 370,

        [System.Xml.Serialization.XmlEnumAttribute("371")]
        Item371 = 371,

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        None = Item95,

        _EU = 372,
    }
}
