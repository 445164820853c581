/*
 * Builds static lookup tables for game controllers, all keyed by the same set of integers. The
 * static constructor calls InitData. InitData first fills gameHandleDic with one FDGDeviceInfo per
 * key, holding resource names, firmware package names, theme colours and per-category key counts.
 * It then creates the dictionaries in the minimum-firmware region, each mapping some of those keys
 * to a four-part dotted version string. Callers read the public static fields directly, since no
 * method here performs a lookup. ResourceDic is separate and the constructor does not call it, so
 * Resources and imageResources stay null until something does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LibCommon.Model;
using static LibCommon.Constant;

namespace LibCommon.Config
{
    /// <summary>
    /// All state is static, so every reader shares the same dictionaries. InitData and ResourceDic
    /// replace whole fields, so a caller that kept an earlier reference keeps the old dictionary.
    /// Several keys point at entries whose names coincide. 83, 89 and 90 share one ResName. 98, 99
    /// and 100 use GameHadleName FP3Pro with ResName FP3. 20, 21 and 23 all use f1 for
    /// GameHadleName and ResName, and 23 differs by pointing at the f1p firmware and dongle. The
    /// integer key is the only value that is always distinct.
    /// </summary>
    public static class GameHandleListDic
    {
        public static Dictionary<int, string> gameHandleName = null;

        /// <summary>
        /// 手柄信息
        /// </summary>
        public static Dictionary<int, FDGDeviceInfo> gameHandleDic = null;

        /// <summary>
        /// C# runs this once, before the first access to any static member and after all static
        /// field initializers. That order matters: the fields declared further down with = null are
        /// nulled first and only then filled by InitData, so their initializers never wipe the
        /// tables.
        /// </summary>
        static GameHandleListDic()
        {
            // Every table is built with Dictionary.Add, either directly or through a collection
            // initializer, and Add throws ArgumentException on a repeated key. Thrown from a
            // static constructor, that becomes a TypeInitializationException at the first use of
            // the class, and the type then stays unusable for the rest of the run. A duplicated
            // key in any one table therefore breaks every caller, not just one lookup.
            InitData();
        }

        /// <summary>
        /// Builds every table from scratch: each field gets a new dictionary, so a second call
        /// discards the earlier contents instead of merging with them. It leaves Resources and
        /// imageResources untouched. KeyCateNum values are computed from the KeyCateDefine
        /// collections at the moment this runs. Later changes to those collections are not
        /// reflected until InitData is called again.
        /// </summary>
        public static void InitData()
        {
            // Each entry below is an object initializer, so any property it leaves out keeps
            // whatever default FDGDeviceInfo gives it; keys 21, 22 and 23, for example, set no
            // KeyCateNum. Where KeyCateNum is set, it holds four counts in the order common, front
            // extension, back extension, function. Each count comes from the matching
            // KeyCateDefine collection, minus an optional offset. Example: if BackExtKey held 8
            // items, key 82 would store 8 - 4 = 4 and key 101 would store 8 - 6 = 2. Nothing
            // checks that a result stays at zero or above.
            gameHandleDic = new Dictionary<int, FDGDeviceInfo>();
            //注意
            // GameHadleName 为枚举配置里的 Product
            // ResName 为资源包名称
            // FirmwareName 为需要更新的固件名称
            // 非特别必要 不要自己配置一个 GameHadleName 对应的资源目录

            //静步调试-apex2
            gameHandleDic.Add(19, new FDGDeviceInfo()
            {
                GameHadleName = "apex2",
                ResName = "apex2",
                FirmwareName = "apex2",
                DONGLEFirmwareName = "",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count(),
                    KeyCateDefine.BackExtKey.Count(),
                    KeyCateDefine.FuncKey.Count(),
                }
            });

            //绿武士2
            gameHandleDic.Add(20, new FDGDeviceInfo()
            {
                GameHadleName = "f1",
                ResName = "f1",
                FirmwareName = "f1",
                DONGLEFirmwareName = "F1DONGLE",  //无线dongle
                SIFirmwareVersion = "F1SI",  //有线 无线接收器
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count(),
                    KeyCateDefine.BackExtKey.Count(),
                    KeyCateDefine.FuncKey.Count(),
                }
            });
            //F1pro动感环
            gameHandleDic.Add(21, new FDGDeviceInfo()
            {
                GameHadleName = "f1",
                ResName = "f1",
                FirmwareName = "f1",
                DONGLEFirmwareName = "F1DONGLE",  //无线dongle
                SIFirmwareVersion = "F1SI",  //有线 无线接收器
            });

            //绿武士2 Pro
            gameHandleDic.Add(22, new FDGDeviceInfo()
            {
                GameHadleName = "f1p",
                ResName = "f1p",
                FirmwareName = "f1p",
                DONGLEFirmwareName = "F1PDONGLE",  //无线dongle
                SIFirmwareVersion = "F1SI",  //有线 无线接收器
            });

            //绿武士2 pro无线启用f1p dongle
            gameHandleDic.Add(23, new FDGDeviceInfo()
            {
                GameHadleName = "f1",
                ResName = "f1",
                FirmwareName = "f1p",
                DONGLEFirmwareName = "F1PDONGLE",  //无线dongle
                SIFirmwareVersion = "F1SI"//有线 无线接收器
                          ,
            });

            //K1
            gameHandleDic.Add(24, new FDGDeviceInfo()
            {
                GameHadleName = "k1",

                ResName = "k1",
                IsIP = false,
                ThemeBgColor = "181818",
                ThemeFrColor = "3E95FF",
                ThemeFrHoverColor = "285AFA",
                ShowGameHadleName = "K1普通版",
                DONGLEFirmwareName = "DONGLE",  //无线dongle
                SIFirmwareVersion = "K1SI",  //有线  无线接收器
                TriggerFirmwareName = "K1TRIGGER",
                FirmwareName = "k1",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count() - 2,
                    KeyCateDefine.BackExtKey.Count() - 2,
                    KeyCateDefine.FuncKey.Count() - 2,
                }
            });

            //k1航天K1F dongle固件一致
            gameHandleDic.Add(26, new FDGDeviceInfo()
            {
                GameHadleName = "k1",

                ResName = "K1SF",
                IsIP = true,
                ThemeBgColor = "181818",
                ThemeFrColor = "3E95FF",
                ThemeFrHoverColor = "3E95FF",
                ShowGameHadleName = "K1航天版",
                DONGLEFirmwareName = "DONGLE",  //无线dongle
                SIFirmwareVersion = "K1SI",  //有线  无线接收器
                TriggerFirmwareName = "K1TRIGGER",
                FirmwareName = "k1",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count() - 2,
                    KeyCateDefine.BackExtKey.Count() - 2,
                    KeyCateDefine.FuncKey.Count() - 2,
                }
            });

            //K1海贼
            gameHandleDic.Add(29, new FDGDeviceInfo()
            {
                GameHadleName = "k1",

                ResName = "K1Pirate",
                IsIP = true,
                ThemeBgColor = "181818",
                ThemeFrColor = "7D2222",
                ThemeFrHoverColor = "7D2222",
                DONGLEFirmwareName = "DONGLE",  //无线dongle
                TriggerFirmwareName = "K1TRIGGER",
                ShowGameHadleName = "K1海贼版",
                SIFirmwareVersion = "K1SI",  //有线 无线接收器
                FirmwareName = "k1",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count() - 2,
                    KeyCateDefine.BackExtKey.Count() - 2,
                    KeyCateDefine.FuncKey.Count() - 2,
                }
            });

            //K1pro
            gameHandleDic.Add(25, new FDGDeviceInfo()
            {
                GameHadleName = "fp1",

                ResName = "fp1",
                ShowGameHadleName = "FP1",
                SIFirmwareVersion = "K1SI",  //有线 无线接收器
                FirmwareName = "fp1",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count() - 2,
                    KeyCateDefine.BackExtKey.Count() - 4,
                    KeyCateDefine.FuncKey.Count() - 1,
                }
            });

            //K1pro有线版本
            gameHandleDic.Add(27, new FDGDeviceInfo()
            {
                GameHadleName = "fp1",

                ResName = "fp1",
                ShowGameHadleName = "FP1-YX(有线版)",
                FirmwareName = "fp1_wired",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count() - 2,
                    KeyCateDefine.BackExtKey.Count() - 4,
                    KeyCateDefine.FuncKey.Count() - 1,
                }
            });


            //K1pro Fate
            gameHandleDic.Add(30, new FDGDeviceInfo()
            {
                GameHadleName = "fp1",

                ResName = "fp1",
                ShowGameHadleName = "FP1-FT(Fate版本)",
                FirmwareName = "fp1",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count() - 2,
                    KeyCateDefine.BackExtKey.Count() - 4,
                    KeyCateDefine.FuncKey.Count() - 1,
                }
            });




            //黑武士3  rsp3和dongle的固件更新名称一致
            gameHandleDic.Add(28, new FDGDeviceInfo()
            {
                GameHadleName = "f3",

                ResName = "f3",
                ShowGameHadleName = "黑武士3",
                SIFirmwareVersion = "F3SI",  //有线dongle
                FirmwareName = "f3",  //有线 无线接收器
                DONGLEFirmwareName = "F3DONGLE",  //无线dongle
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count(),
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-1,
                }
            });
            //黑武士3 Pro
            gameHandleDic.Add(80, new FDGDeviceInfo()
            {
                GameHadleName = "f3p",

                ResName = "f3p",
                IsIP = false,
                SIFirmwareVersion = "F3SI",  //有线dongle
                ShowGameHadleName = "黑武士3 Pro",
                FirmwareName = "f3",  //有线 无线接收器
                DONGLEFirmwareName = "F3DONGLE",  //无线dongle
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count(),
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-1,
                }
            });

            //黑武士3 Pro 航海王
            gameHandleDic.Add(81, new FDGDeviceInfo()
            {
                GameHadleName = "f3p",

                ResName = "f3pip",
                IsIP = true,
                ThemeBgColor = "083232",
                ThemeFrColor = "47B289",
                ThemeFrHoverColor = "47B589",
                ShowGameHadleName = "黑武士3 Pro 航海王",
                FirmwareName = "f3",  //有线 无线接收器
                DONGLEFirmwareName = "F3DONGLE",  //无线dongle
                SIFirmwareVersion = "F3SI",  //有线  无线接收器
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count(),
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-1,
                }
            });


            //黑武士3 Pro EVA
            gameHandleDic.Add(88, new FDGDeviceInfo()
            {
                GameHadleName = "f3p",

                ResName = "f3peva",
                IsIP = true,
                ThemeBgColor = "083232",
                ThemeFrColor = "C9000C",
                ThemeFrHoverColor = "981212",
                ShowGameHadleName = "黑武士3 Pro EVA",
                FirmwareName = "f3",  //有线 无线接收器
                DONGLEFirmwareName = "F3DONGLE",  //无线dongle
                SIFirmwareVersion = "F3SI",  //有线  无线接收器
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count(),
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-1,
                }
            });

            //Fps2
            gameHandleDic.Add(82, new FDGDeviceInfo()
            {
                GameHadleName = "fp2",

                ResName = "fp2",
                IsIP = false,
                SIFirmwareVersion = "FP2SI",  //有线dongle
                ShowGameHadleName = "FP2",
                FirmwareName = "fp2",  //有线 无线接收器
                DONGLEFirmwareName = "FP1DONGLE",  //无线dongle
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-4,
                    KeyCateDefine.FuncKey.Count()-1,
                }
            });

            //Fps2火影
            gameHandleDic.Add(83, new FDGDeviceInfo()
            {
                GameHadleName = "fp2",

                ResName = "FP2NARUTO",
                IsIP = false,
                SIFirmwareVersion = "FP2SI",  //有线dongle
                ShowGameHadleName = "FP2 火影版",
                FirmwareName = "fp2",  //有线 无线接收器
                DONGLEFirmwareName = "FP1DONGLE",  //无线dongle
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-4,
                    KeyCateDefine.FuncKey.Count()-1,
                }
            });

            //FPs2 Switch  用来更新Switch固件时的显示
            gameHandleDic.Add(90, new FDGDeviceInfo()
            {
                GameHadleName = "fp2",

                ResName = "FP2NARUTO",
                IsIP = false,
                SIFirmwareVersion = "FP2SI",  //有线dongle
                ShowGameHadleName = "FP2 Swtich",
                FirmwareName = "fp2",  //有线 无线接收器
                DONGLEFirmwareName = "FP1DONGLE",  //无线dongle
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-4,
                    KeyCateDefine.FuncKey.Count()-1,
                }
            });

            //FPs2 有线铜   用来更新有线固件的显示
            gameHandleDic.Add(89, new FDGDeviceInfo()
            {
                GameHadleName = "fp2",

                ResName = "FP2NARUTO",
                IsIP = false,
                SIFirmwareVersion = "FP2SI",  //有线dongle
                ShowGameHadleName = "FP2 有线版",
                FirmwareName = "fp2",  //有线 无线接收器
                DONGLEFirmwareName = "FP1DONGLE",  //无线dongle
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-4,
                    KeyCateDefine.FuncKey.Count()-1,
                }
            });

            //八爪鱼4 dongle和sidongle的固件更新名称一致
            gameHandleDic.Add(84, new FDGDeviceInfo()
            {
                GameHadleName = "k2",
                ResName = "k2",
                ShowGameHadleName = "八爪鱼 4",
                SIFirmwareVersion = "K2SI",  //有线dongle
                FirmwareName = "k2",  //有线 无线接收器
                DONGLEFirmwareName = "K2DONGLE",  //无线dongle
                TriggerFirmwareName = "K2TRIGGER",
                LedNum = 4,
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-2,
                },
                LcdFirmwareName = "K2LCD",
            });

            // Uses the same firmware, trigger and LCD package names, LedNum and key counts as key
            // 84. It differs only in ResName, display name, IsIP set to true and the two
            // foreground theme colours. ThemeBgColor is not set here, unlike the K1 and f3p
            // entries with IsIP true, which set it explicitly.
            gameHandleDic.Add(86, new FDGDeviceInfo()
            {
                GameHadleName = "k2",
                ResName = "k2eva",
                ShowGameHadleName = "八爪鱼 4 EVA",
                SIFirmwareVersion = "K2SI",  //有线dongle
                FirmwareName = "k2",  //有线 无线接收器
                DONGLEFirmwareName = "K2DONGLE",  //无线dongle
                TriggerFirmwareName = "K2TRIGGER",
                LedNum = 4,
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-2,
                },
                LcdFirmwareName = "K2LCD",
                IsIP = true,
                ThemeFrColor = "64408E",
                ThemeFrHoverColor = "64408E"
            });

            // This is the same firmware set as 84 with its own ResName. It sets no IsIP flag and
            // no theme colours, so those keep whatever defaults FDGDeviceInfo gives them.
            gameHandleDic.Add(87, new FDGDeviceInfo()
            {
                GameHadleName = "k2",
                ResName = "k2stn",
                ShowGameHadleName = "八爪鱼 4 STN",
                SIFirmwareVersion = "K2SI",  //有线dongle
                FirmwareName = "k2",  //有线 无线接收器
                DONGLEFirmwareName = "K2DONGLE",  //无线dongle
                TriggerFirmwareName = "K2TRIGGER",
                LedNum = 4,
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-2,
                },
                LcdFirmwareName = "K2LCD",
            });

            // Another variant that uses the shared K2 package names. Key 92 also appears in the K2
            // rows of KbMoSupportSupport, JoystickMacroSupportGPList, Trigger6ModeGPList,
            // FlashConfigVersionGPList, ProtocalVersionList and K2MotionNewData. A new variant
            // made by copying this block is not added to any of those tables automatically.
            gameHandleDic.Add(92, new FDGDeviceInfo()
            {
                GameHadleName = "k2",
                ResName = "k2acc",
                ShowGameHadleName = "八爪鱼 4 刺客信条",
                SIFirmwareVersion = "K2SI",  //有线dongle
                FirmwareName = "k2",  //有线 无线接收器
                DONGLEFirmwareName = "K2DONGLE",  //无线dongle
                TriggerFirmwareName = "K2TRIGGER",
                LedNum = 4,
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-2,
                },
                LcdFirmwareName = "K2LCD",
                IsIP = true,
                ThemeFrColor = "C8A063",
                ThemeFrHoverColor = "C8A063"
            });

            // Like key 87, this variant sets neither IsIP nor any theme colour, so it relies on
            // the FDGDeviceInfo defaults for both. Only its ResName and display name separate it
            // from key 84.
            gameHandleDic.Add(93, new FDGDeviceInfo()
            {
                GameHadleName = "k2",
                ResName = "k2rus",
                ShowGameHadleName = "八爪鱼 4 俄罗斯",
                SIFirmwareVersion = "K2SI",  //有线dongle
                FirmwareName = "k2",  //有线 无线接收器
                DONGLEFirmwareName = "K2DONGLE",  //无线dongle
                TriggerFirmwareName = "K2TRIGGER",
                LedNum = 4,
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-2,
                },
                LcdFirmwareName = "K2LCD",
            });

            // This is the only K2-family entry with its own firmware package names: k2hsh,
            // K2DONGLE_WELTAREX and K2TRIGGER_WELTAREX. The LCD package stays the shared K2LCD. Changing the
            // shared K2 names elsewhere does not affect this entry.
            gameHandleDic.Add(102, new FDGDeviceInfo()
            {
                GameHadleName = "k2",
                ResName = "k2hsh",
                ShowGameHadleName = "八爪鱼4 《黑神话：悟空》联名款",
                SIFirmwareVersion = "K2SI",  //有线dongle
                FirmwareName = "k2hsh",  //有线 无线接收器
                DONGLEFirmwareName = "K2DONGLE_WELTAREX",  //无线dongle
                TriggerFirmwareName = "K2TRIGGER_WELTAREX",
                LedNum = 4,
                IsIP = true,
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-2,
                },
                LcdFirmwareName = "K2LCD",
                ThemeFrColor = "715130",
                ThemeFrHoverColor = "715130"
            });
            // Shares every K2 package name with key 84. It differs in ResName, display name, IsIP
            // and the foreground colours, which, like every colour in this table, are six hex
            // digits with no leading #.
            gameHandleDic.Add(103, new FDGDeviceInfo()
            {
                GameHadleName = "k2",
                ResName = "k2gs",
                ShowGameHadleName = "八爪鱼 4 八重神子",
                SIFirmwareVersion = "K2SI",  //有线dongle
                FirmwareName = "k2",  //有线 无线接收器
                DONGLEFirmwareName = "K2DONGLE",  //无线dongle
                TriggerFirmwareName = "K2TRIGGER",
                LedNum = 4,
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-2,
                },
                LcdFirmwareName = "K2LCD",
                IsIP = true,
                ThemeFrColor = "ffa0ab",
                ThemeFrHoverColor = "ffa0ab"
            });

            // The k2 entries in gameHandleDic are keys 84, 86, 87, 92, 93, 102, 103 and 104.
            // Exactly these eight keys make up the K2 rows of Trigger6ModeGPList,
            // FlashConfigVersionGPList, ProtocalVersionList and K2MotionNewData. Nothing derives
            // table membership from GameHadleName, so the lists must be kept in step by hand.
            gameHandleDic.Add(104, new FDGDeviceInfo()
            {
                GameHadleName = "k2",
                ResName = "k2srs",
                ShowGameHadleName = "八爪鱼 4 流萤",
                SIFirmwareVersion = "K2SI",  //有线dongle
                FirmwareName = "k2",  //有线 无线接收器
                DONGLEFirmwareName = "K2DONGLE",  //无线dongle
                TriggerFirmwareName = "K2TRIGGER",
                LedNum = 4,
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-2,
                },
                LcdFirmwareName = "K2LCD",
                IsIP = true,
                ThemeFrColor = "58ada5",
                ThemeFrHoverColor = "58ada5"
            });


            //F4
            gameHandleDic.Add(85, new FDGDeviceInfo()
            {
                GameHadleName = "F4",
                ResName = "F4",
                ShowGameHadleName = "黑武士 4 Pro",
                SIFirmwareVersion = "F4SI",  //有线dongle
                FirmwareName = "F4",  //有线 无线接收器
                DONGLEFirmwareName = "F4DONGLE",  //无线dongle
                TriggerFirmwareName = "F4TRIGGER",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count(),
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-2,
                },
            });
            //F4 ACC
            gameHandleDic.Add(91, new FDGDeviceInfo()
            {
                GameHadleName = "F4ACC",
                ResName = "F4ACC",
                ShowGameHadleName = "黑武士4 Pro IP款 刺客信条",
                SIFirmwareVersion = "F4SI",  //有线dongle
                FirmwareName = "F4",  //有线 无线接收器
                DONGLEFirmwareName = "F4DONGLE",  //无线dongle
                TriggerFirmwareName = "F4TRIGGER",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count(),
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-2,
                },
                IsIP = true,
                ThemeFrColor = "347295",
                ThemeFrHoverColor = "347295"
            });


            //FP3
            gameHandleDic.Add(95, new FDGDeviceInfo()
            {
                GameHadleName = "FP3",
                ResName = "FP3",
                ShowGameHadleName = "冰原狼 3",
                SIFirmwareVersion = "",
                FirmwareName = "FP3",  //无线dongle
                DONGLEFirmwareName = "FP3DONGLE",  //无线dongle
                TriggerFirmwareName = "FP3TRIGGER",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-4,
                    KeyCateDefine.FuncKey.Count()-1,
                },
            });

            //FP3 Pro
            gameHandleDic.Add(97, new FDGDeviceInfo()
            {
                GameHadleName = "FP3Pro",
                ResName = "FP3Pro",
                ShowGameHadleName = "冰原狼 3 Pro",
                SIFirmwareVersion = "",
                FirmwareName = "FP3",  //无线dongle
                DONGLEFirmwareName = "FP3DONGLE",  //无线dongle
                TriggerFirmwareName = "FP3TRIGGER",

                IsIP = true,
                ThemeFrColor = "8A0000",
                ThemeFrHoverColor = "8A0000",

                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-4,
                    KeyCateDefine.FuncKey.Count()-1,
                },
            });

            //FP3
            gameHandleDic.Add(98, new FDGDeviceInfo()
            {
                GameHadleName = "FP3Pro",
                ResName = "FP3",
                ShowGameHadleName = "冰原狼 3 有线版",
                SIFirmwareVersion = "",
                FirmwareName = "FP3",  //无线dongle
                DONGLEFirmwareName = "FP3DONGLE",  //无线dongle
                TriggerFirmwareName = "FP3TRIGGER",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-4,
                    KeyCateDefine.FuncKey.Count()-1,
                },
            });

            //FP3
            gameHandleDic.Add(99, new FDGDeviceInfo()
            {
                GameHadleName = "FP3Pro",
                ResName = "FP3",
                ShowGameHadleName = "冰原狼 3 NS版",
                SIFirmwareVersion = "",
                FirmwareName = "FP3",  //无线dongle
                DONGLEFirmwareName = "FP3DONGLE",  //无线dongle
                TriggerFirmwareName = "FP3TRIGGER",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-4,
                    KeyCateDefine.FuncKey.Count()-1,
                },
            });

            //FP3 火影
            gameHandleDic.Add(100, new FDGDeviceInfo()
            {
                GameHadleName = "FP3Pro",
                ResName = "FP3",
                ShowGameHadleName = "冰原狼 3 火影版",
                SIFirmwareVersion = "",
                FirmwareName = "FP3",  //无线dongle
                DONGLEFirmwareName = "FP3DONGLE",  //无线dongle
                TriggerFirmwareName = "FP3TRIGGER",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-4,
                    KeyCateDefine.FuncKey.Count()-1,
                },
            });

            //M1
            gameHandleDic.Add(101, new FDGDeviceInfo()
            {
                GameHadleName = "M1",
                ResName = "M1",
                ShowGameHadleName = "沙漠狐",
                SIFirmwareVersion = "",
                FirmwareName = "M1",  //无线dongle
                DONGLEFirmwareName = "M1DONGLE",  //无线dongle
                TriggerFirmwareName = "M1TRIGGER",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-6,
                    KeyCateDefine.FuncKey.Count()-1,
                },
            });

            //F4
            gameHandleDic.Add(105, new FDGDeviceInfo()
            {
                GameHadleName = "F4",
                ResName = "F4",
                ShowGameHadleName = "黑武士4Pro",
                SIFirmwareVersion = "FGDFUF4",  //有线dongle
                FirmwareName = "F4_JL",  //有线 无线接收器
                DONGLEFirmwareName = "F4DONGLE",  //无线dongle
                TriggerFirmwareName = "F4TRIGGER",
                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count(),
                    KeyCateDefine.BackExtKey.Count()-2,
                    KeyCateDefine.FuncKey.Count()-2,
                },
                IsIP = false,
            });

            // FP4
            gameHandleDic.Add(132, new FDGDeviceInfo()
            {
                GameHadleName = "FP4",
                ResName = "FP4",
                ShowGameHadleName = "冰原狼 4",
                SIFirmwareVersion = "",
                FirmwareName = "FP4",  //无线dongle
                DONGLEFirmwareName = "FP4DONGLE",  //无线dongle
                TriggerFirmwareName = "FP4TRIGGER",

                IsIP = false,
                ThemeFrColor = "8A0000",
                ThemeFrHoverColor = "8A0000",

                KeyCateNum = new List<int>() {
                    KeyCateDefine.CommonKey.Count(),
                    KeyCateDefine.FrontExtKey.Count()-2,
                    KeyCateDefine.BackExtKey.Count()-4,
                    KeyCateDefine.FuncKey.Count()-1,
                },
            });

            // First of the version tables. Like every table below it, its keys are all keys of
            // gameHandleDic, but each table covers only some of the devices. Reading an absent key
            // with the indexer throws KeyNotFoundException, so lookups for devices that may not be
            // listed need TryGetValue or ContainsKey.
            XInputMinFirmwareVersion = new Dictionary<int, string>();
            XInputMinFirmwareVersion.Add(19, "9.9.9.9");
            XInputMinFirmwareVersion.Add(20, "6.1.5.0");
            XInputMinFirmwareVersion.Add(25, "0.0.0.0");
            XInputMinFirmwareVersion.Add(27, "0.0.0.0");
            XInputMinFirmwareVersion.Add(21, "6.1.5.0");
            XInputMinFirmwareVersion.Add(22, "6.3.5.0");
            XInputMinFirmwareVersion.Add(23, "6.3.5.0");
            // The three K1 entries 24, 29 and 26 have one common threshold here, matching their
            // common firmware package k1.
            XInputMinFirmwareVersion.Add(24, "6.4.1.8");
            XInputMinFirmwareVersion.Add(29, "6.4.1.8");
            XInputMinFirmwareVersion.Add(26, "6.4.1.8");

            // Which keys are present matters here as well as their values. This table lists 22,
            // the K1 entries and the fp1 entries, but not 20, 21, 23 or any of the later families.
            SwitchSupport = new Dictionary<int, string>();
            // Key 22 takes its threshold from Constant.minSwitchFmVersion, read when InitData
            // runs, so changing that constant changes this entry. Every other row in these tables
            // is a literal.
            SwitchSupport.Add(22, Constant.minSwitchFmVersion);
            SwitchSupport.Add(24, "0.0.0.0");
            SwitchSupport.Add(26, "0.0.0.0");
            SwitchSupport.Add(29, "0.0.0.0");
            SwitchSupport.Add(25, "0.0.0.0");
            SwitchSupport.Add(27, "0.0.0.0");
            SwitchSupport.Add(30, "0.0.0.0");

            // Same keys as SwitchSupport. Here 22, the K1 entries and 25 get non-zero thresholds,
            // and only 27 and 30 are at 0.0.0.0.
            SwitchFourConfigSupport = new Dictionary<int, string>();
            SwitchFourConfigSupport.Add(22, "6.3.5.2");
            SwitchFourConfigSupport.Add(24, "6.4.4.0");
            SwitchFourConfigSupport.Add(26, "6.4.4.0");
            SwitchFourConfigSupport.Add(29, "6.4.4.0");
            SwitchFourConfigSupport.Add(25, "6.5.2.3");
            SwitchFourConfigSupport.Add(27, "0.0.0.0");
            SwitchFourConfigSupport.Add(30, "0.0.0.0");

            IosModeSupport = new Dictionary<int, string>();
            IosModeSupport.Add(24, "6.4.4.0");
            IosModeSupport.Add(26, "6.4.4.0");
            IosModeSupport.Add(29, "6.4.4.0");
            IosModeSupport.Add(22, "6.3.5.2");
            IosModeSupport.Add(25, "6.5.2.3");
            IosModeSupport.Add(30, "6.5.2.3");

            KbMoSupportSupport = new Dictionary<int, string>();
            KbMoSupportSupport.Add(24, "6.4.3.1");
            KbMoSupportSupport.Add(26, "6.4.3.3");
            KbMoSupportSupport.Add(29, "6.4.3.3");
            KbMoSupportSupport.Add(22, "6.3.5.2");
            KbMoSupportSupport.Add(23, "6.3.5.2");
            KbMoSupportSupport.Add(25, "0.0.0.0");
            KbMoSupportSupport.Add(20, "6.1.5.5");
            KbMoSupportSupport.Add(27, "0.0.0.0");
            KbMoSupportSupport.Add(30, "0.0.0.0");
            // The f3 family, keys 28, 80, 81 and 88, shares firmware package f3 and the threshold
            // 6.7.2.7.
            KbMoSupportSupport.Add(28, "6.7.2.7");
            KbMoSupportSupport.Add(80, "6.7.2.7");
            KbMoSupportSupport.Add(81, "6.7.2.7");
            KbMoSupportSupport.Add(88, "6.7.2.7");
            KbMoSupportSupport.Add(82, "0.0.0.0");
            KbMoSupportSupport.Add(83, "0.0.0.0");
            KbMoSupportSupport.Add(90, "0.0.0.0");
            KbMoSupportSupport.Add(89, "0.0.0.0");
            KbMoSupportSupport.Add(95, "0.0.0.0");
            KbMoSupportSupport.Add(97, "0.0.0.0");
            KbMoSupportSupport.Add(100, "0.0.0.0");
            KbMoSupportSupport.Add(99, "0.0.0.0");
            KbMoSupportSupport.Add(98, "0.0.0.0");
            KbMoSupportSupport.Add(132, "0.0.0.0");
            KbMoSupportSupport.Add(84, "0.0.0.0");
            KbMoSupportSupport.Add(86, "0.0.0.0");
            KbMoSupportSupport.Add(87, "0.0.0.0");
            KbMoSupportSupport.Add(92, "0.0.0.0");
            KbMoSupportSupport.Add(93, "0.0.0.0");
            KbMoSupportSupport.Add(102, "0.0.0.0");
            KbMoSupportSupport.Add(103, "0.0.0.0");
            KbMoSupportSupport.Add(104, "0.0.0.0");
            KbMoSupportSupport.Add(85, "0.0.0.0");
            KbMoSupportSupport.Add(91, "0.0.0.0");
            KbMoSupportSupport.Add(105, "0.0.0.0");
            KbMoSupportSupport.Add(101, "0.0.0.0");

            FmSoftwareUpgradeSupportGPList = new Dictionary<int, string>();
            FmSoftwareUpgradeSupportGPList.Add(24, "6.4.3.1");
            FmSoftwareUpgradeSupportGPList.Add(26, "6.4.3.3");
            FmSoftwareUpgradeSupportGPList.Add(29, "6.4.3.3");
            FmSoftwareUpgradeSupportGPList.Add(22, "6.3.5.2");
            FmSoftwareUpgradeSupportGPList.Add(25, "6.5.1.6");
            FmSoftwareUpgradeSupportGPList.Add(27, "0.0.0.0");
            FmSoftwareUpgradeSupportGPList.Add(30, "0.0.0.0");

            // Lists every gameHandleDic key except 19. It includes 21, which KbMoSupportSupport
            // leaves out.
            JoystickMacroSupportGPList = new Dictionary<int, string>();
            JoystickMacroSupportGPList.Add(24, "6.4.3.9");
            JoystickMacroSupportGPList.Add(26, "6.4.3.9");
            JoystickMacroSupportGPList.Add(29, "6.4.3.9");
            JoystickMacroSupportGPList.Add(25, "6.5.2.3");
            JoystickMacroSupportGPList.Add(22, "6.3.5.5");
            JoystickMacroSupportGPList.Add(21, "6.1.5.5");
            JoystickMacroSupportGPList.Add(23, "6.3.5.5");
            JoystickMacroSupportGPList.Add(20, "6.1.5.5");
            JoystickMacroSupportGPList.Add(27, "0.0.0.0");
            JoystickMacroSupportGPList.Add(30, "0.0.0.0");
            JoystickMacroSupportGPList.Add(28, "6.7.2.6");
            JoystickMacroSupportGPList.Add(80, "6.7.2.6");
            JoystickMacroSupportGPList.Add(81, "6.7.2.6");
            JoystickMacroSupportGPList.Add(88, "6.7.2.6");
            JoystickMacroSupportGPList.Add(82, "0.0.0.0");
            JoystickMacroSupportGPList.Add(83, "0.0.0.0");
            JoystickMacroSupportGPList.Add(89, "0.0.0.0");
            JoystickMacroSupportGPList.Add(90, "0.0.0.0");
            JoystickMacroSupportGPList.Add(95, "0.0.0.0");
            JoystickMacroSupportGPList.Add(97, "0.0.0.0");
            JoystickMacroSupportGPList.Add(98, "0.0.0.0");
            JoystickMacroSupportGPList.Add(100, "0.0.0.0");
            JoystickMacroSupportGPList.Add(99, "0.0.0.0");
            JoystickMacroSupportGPList.Add(132, "0.0.0.0");
            JoystickMacroSupportGPList.Add(84, "0.0.0.0");
            JoystickMacroSupportGPList.Add(86, "0.0.0.0");
            JoystickMacroSupportGPList.Add(87, "0.0.0.0");
            JoystickMacroSupportGPList.Add(93, "0.0.0.0");
            JoystickMacroSupportGPList.Add(92, "0.0.0.0");
            JoystickMacroSupportGPList.Add(102, "0.0.0.0");
            JoystickMacroSupportGPList.Add(103, "0.0.0.0");
            JoystickMacroSupportGPList.Add(104, "0.0.0.0");
            JoystickMacroSupportGPList.Add(85, "0.0.0.0");
            JoystickMacroSupportGPList.Add(91, "0.0.0.0");
            JoystickMacroSupportGPList.Add(105, "0.0.0.0");
            JoystickMacroSupportGPList.Add(101, "0.0.0.0");

            // A subset of JoystickMacroSupportGPList: the K1, fp1, 20, 22, 23 and 101 keys, each
            // with the same value that table gives it. Key 21 is left out here.
            MacroSelfKeySupportGPList = new Dictionary<int, string>();
            MacroSelfKeySupportGPList.Add(24, "6.4.3.9");
            MacroSelfKeySupportGPList.Add(26, "6.4.3.9");
            MacroSelfKeySupportGPList.Add(29, "6.4.3.9");
            MacroSelfKeySupportGPList.Add(25, "6.5.2.3");
            MacroSelfKeySupportGPList.Add(20, "6.1.5.5");
            MacroSelfKeySupportGPList.Add(22, "6.3.5.5");
            MacroSelfKeySupportGPList.Add(23, "6.3.5.5");
            MacroSelfKeySupportGPList.Add(27, "0.0.0.0");
            MacroSelfKeySupportGPList.Add(30, "0.0.0.0");
            MacroSelfKeySupportGPList.Add(101, "0.0.0.0");

            // Only the three fp1 entries 25, 27 and 30, all at 0.0.0.0.
            LinearTriggerSupportGPList = new Dictionary<int, string>();
            LinearTriggerSupportGPList.Add(25, "0.0.0.0");
            LinearTriggerSupportGPList.Add(27, "0.0.0.0");
            LinearTriggerSupportGPList.Add(30, "0.0.0.0");

            FmForceUpgradeGPList = new Dictionary<int, string>();
            FmForceUpgradeGPList.Add(20, "6.1.5.3");
            FmForceUpgradeGPList.Add(22, "6.3.5.5");
            FmForceUpgradeGPList.Add(23, "6.3.5.5");
            FmForceUpgradeGPList.Add(24, "6.4.3.1");
            FmForceUpgradeGPList.Add(29, "6.4.3.1");
            FmForceUpgradeGPList.Add(26, "6.4.3.1");

            // Keys are the f1 family 20 to 23 and the K1 entries. What a caller does with a device
            // relative to these versions is decided outside this class; the table only supplies
            // the strings.
            UnSupportSwitchModeMotionSensSetGPList = new Dictionary<int, string>();
            UnSupportSwitchModeMotionSensSetGPList.Add(20, "6.1.5.5");
            UnSupportSwitchModeMotionSensSetGPList.Add(23, "6.3.5.5");
            UnSupportSwitchModeMotionSensSetGPList.Add(22, "6.3.5.5");
            UnSupportSwitchModeMotionSensSetGPList.Add(21, "6.1.5.5");
            UnSupportSwitchModeMotionSensSetGPList.Add(24, "6.4.3.6");
            UnSupportSwitchModeMotionSensSetGPList.Add(29, "6.4.3.6");
            UnSupportSwitchModeMotionSensSetGPList.Add(26, "6.4.3.6");

            // Only the K1 entries 24, 29 and 26, all at 6.4.4.6.
            SupportNewAdaptTriggerGPList = new Dictionary<int, string>();
            SupportNewAdaptTriggerGPList.Add(24, "6.4.4.6");
            SupportNewAdaptTriggerGPList.Add(29, "6.4.4.6");
            SupportNewAdaptTriggerGPList.Add(26, "6.4.4.6");

            Trigger6ModeGPList = new Dictionary<int, string>()
            {
                { 24, "6.4.6.0" },
                { 29, "6.4.6.0" },
                { 26, "6.4.6.0" },
                { 84, "6.8.0.5" },
                { 86, "6.8.0.5" },
                { 87, "6.8.0.5" },
                { 93, "6.8.0.5" },
                { 92, "6.8.0.5" },
                { 102, "6.8.0.5" },
                { 103, "6.8.0.5" },
                { 104, "6.8.0.5" },
            };

            NewBrustFuncList = new Dictionary<int, string>();
            NewBrustFuncList.Add(82, "5.1.0.8");
            NewBrustFuncList.Add(83, "0.0.0.0");
            NewBrustFuncList.Add(90, "0.0.0.0");
            NewBrustFuncList.Add(89, "0.0.0.0");

            FlashConfigVersionGPList = new Dictionary<int, string>()
            {
                { 84, "6.8.1.2" },
                { 86, "6.8.1.2" },
                { 87, "6.8.1.2" },
                { 93, "6.8.1.2" },
                { 92, "6.8.1.2" },
                { 102, "6.8.1.2" },
                { 103, "6.8.1.2" },
                { 104, "6.8.1.2" },
                { 28, "6.7.3.8" },
                { 80, "6.7.3.8" },
                { 81, "6.7.3.8" },
                { 88, "6.7.3.8" },
                { 85, "0.0.0.0" },
                { 91, "0.0.0.0" },
                { 105, "0.0.0.0" },
                { 95, "0.0.0.0" },
                { 97, "0.0.0.0" },
                { 100, "0.0.0.0" },
                { 99, "0.0.0.0" },
                { 98, "0.0.0.0" },
                { 132, "0.0.0.0" },
            };

            // Holds exactly the same pairs as FlashConfigVersionGPList but is a separate
            // dictionary instance. Editing or extending one does not change the other.
            ProtocalVersionList = new Dictionary<int, string>()
            {
                { 84, "6.8.1.2" },
                { 86, "6.8.1.2" },
                { 87, "6.8.1.2" },
                { 93, "6.8.1.2" },
                { 92, "6.8.1.2" },
                { 102, "6.8.1.2" },
                { 103, "6.8.1.2" },
                { 104, "6.8.1.2" },
                { 28, "6.7.3.8" },
                { 80, "6.7.3.8" },
                { 81, "6.7.3.8" },
                { 88, "6.7.3.8" },
                { 85, "0.0.0.0" },
                { 91, "0.0.0.0" },
                { 105, "0.0.0.0" },
                { 95, "0.0.0.0" },
                { 97, "0.0.0.0" },
                { 100, "0.0.0.0" },
                { 99, "0.0.0.0" },
                { 98, "0.0.0.0" },
                { 132, "0.0.0.0" },
            };

            K2MotionNewData = new Dictionary<int, string>()
            {
                { 84, "6.8.1.3" },
                { 86, "6.8.1.3" },
                { 87, "6.8.1.3" },
                { 93, "6.8.1.3" },
                { 92, "6.8.1.3" },
                { 102, "6.8.1.3" },
                { 103, "6.8.1.3" },
                { 104, "6.8.1.3" },
            };

            LocalMapList = new Dictionary<int, string>()
            {
                { 85, "0.0.0.0" },
                { 82, "5.1.1.1" },
                { 83, "5.1.1.1" },
                { 90, "5.1.1.1" },
                { 89, "5.1.1.1" },
                { 95, "0.0.0.0" },
                { 97, "0.0.0.0" },
                { 100, "0.0.0.0" },
                { 99, "0.0.0.0" },
                { 98, "0.0.0.0" },
                { 132, "0.0.0.0" },
            };
        }

        #region ==========  最低支持固件版本 ==========

        /// <summary>
        /// 设置最低固件支持版本
        /// </summary>
        public static Dictionary<int, string> XInputMinFirmwareVersion = null;
        /// <summary>
        /// Like the other version tables in this region, it is assigned only in InitData. Because
        /// the static constructor runs InitData after this initializer, the field already holds the
        /// filled dictionary by the time any outside code can read it.
        /// </summary>
        public static Dictionary<int, string> SwitchSupport = null;
        public static Dictionary<int, string> SwitchFourConfigSupport = null;
        public static Dictionary<int, string> IosModeSupport = null;
        public static Dictionary<int, string> KbMoSupportSupport = null;
        public static Dictionary<int, string> FmSoftwareUpgradeSupportGPList = null;
        public static Dictionary<int, string> JoystickMacroSupportGPList = null;
        public static Dictionary<int, string> MacroSelfKeySupportGPList = null;

        public static Dictionary<int, string> LinearTriggerSupportGPList = null;
        public static Dictionary<int, string> FmForceUpgradeGPList = null;

        /// <summary>
        /// Filled in InitData with f1 and K1 keys only, so devices outside those two families have
        /// no entry to look up here.
        /// </summary>
        public static Dictionary<int, string> UnSupportSwitchModeMotionSensSetGPList = null;

        public static Dictionary<int, string> SupportNewAdaptTriggerGPList = null;

        public static Dictionary<int, string> Trigger6ModeGPList = null;
        //妙连功能
        public static Dictionary<int, string> NewBrustFuncList = null;
        public static Dictionary<int, string> FlashConfigVersionGPList = null;

        public static Dictionary<int, string> FlashConfigVersionGPList2 = null;

        /// <summary>
        /// 这个版本之前生成数据协议 和 工具显示按键不一致 按键作出调整  之前手柄切换台之前 工具的横竖屏没有根据切换后的手柄数据更新
        /// </summary>
        public static Dictionary<int, string> ProtocalVersionList = null;

        /// <summary>
        /// Maps an integer key to a dictionary of named values. Only ResourceDic assigns it, and
        /// the static constructor does not call ResourceDic, so it is still null after the class
        /// has initialized.
        /// </summary>
        public static Dictionary<int, Dictionary<string, string>> Resources = null;

        /// <summary>
        /// ResourceDic stores this same instance under key 24 of Resources rather than a copy.
        /// Adding to imageResources after that call therefore also changes Resources[24].
        /// </summary>
        public static Dictionary<string, string> imageResources = null;

        /// <summary>
        /// 支持映射的手柄列表
        /// </summary>
        public static Dictionary<string, string> dic = null;

        /// <summary>
        /// 支持震动反馈的手柄列表
        /// 这个版本之前 震动反馈从八爪鱼换成了hsh震动反馈
        /// </summary>
        public static Dictionary<int, string> K2MotionNewData = null;

        public static Dictionary<int, string> LocalMapList = null;

        #endregion
        //资源配置信息
        public static void ResourceDic()
        {
            // Each call replaces both dictionaries, so earlier contents are dropped. Calling it
            // twice does not throw on the repeated key 24, because Resources is a new, empty
            // dictionary each time.
            Resources = new Dictionary<int, Dictionary<string, string>>();
            imageResources = new Dictionary<string, string>();
            imageResources.Add("background", "imagePath");
            Resources.Add(24, imageResources);
        }
    }
}
