/*
 * Answers chip-dependent questions for the designer: screen size, toolbox widgets, vector font
 * support, flash address, encoding options and whether a header is needed. Each part number is
 * first mapped to an IC family through dictPartNumICType, and that family selects the entry in the
 * screen-size and toolbox tables. Some queries take the part number as an argument, while others
 * read the global CommonUtil.CurrentPartNum, which the project manager sets when a project is
 * created, loaded or its chip changes. All tables are static and are built once when the class is
 * first used.
 */
using SolriTor.General;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.ToolBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SolriTor.GUIProject.Manager
{
    public static class ICFeature
    {
        public static bool IsSupportVectorFont(PartNumber partNum)
        {
            // The dictionary indexer throws KeyNotFoundException for a part number missing from
            // dictPartNumICType, and QueryICTypeScreenSize and QueryToolBoxItemList do the same.
            ICType icType = dictPartNumICType[partNum];
            switch (icType)
            {
                // Only the PRIVEVIOBee2 family answers true; every other family listed here, and
                // any family not listed, falls through to false.
                case ICType.PRIVEVIOBee2: return true;
                case ICType.PRIVEVIOBee3Pro: return false;
                case ICType.PRIVEVIOBee4: return false;
                case ICType.RTKSBee2: return false;
                case ICType.RTKBB2: return false;
            }

            return false;
        }

        public static Size QueryICTypeScreenSize(PartNumber partNumber)
        {
            ICType curICType = dictPartNumICType[partNumber];
            // A family without a size entry gets the 320x320 fallback instead of an exception.
            if (!dictICTypeScreenSize.Keys.Contains(curICType))
            {
                return new Size(320, 320);
            }

            // For example, RTL8762D maps to RTKSBee2, which gives 480 wide by 320 high.
            return dictICTypeScreenSize[curICType];
        }

        public static List<ToolBoxItemData> QueryToolBoxItemList(PartNumber partNumber)
        {
            ICType curICType = dictPartNumICType[partNumber];
            // Callers must handle null for a family without a toolbox entry.
            if (!dictICTypeToolBoxItemData.Keys.Contains(curICType))
            {
                return null;
            }

            // The list returned is the shared instance held in the table, so adding or removing
            // items changes the toolbox for every later caller.
            return dictICTypeToolBoxItemData[curICType];
        }

        public static bool NeedAddHeader()
        {
            // Reads the global current part, so the answer follows whichever project last set it.
            return CommonUtil.CurrentPartNum == PartNumber.RTL8763E;
        }

		public static string QueryDefaultUserDataFlashAddr()
		{
			// The address is returned as hex text, chosen by the current part; every part other
			// than RTL8763E and RTL8762D gets the last value.
			if (CommonUtil.CurrentPartNum == PartNumber.RTL8763E)
			{
				return "0x256e400";
			}
			else if (CommonUtil.CurrentPartNum == PartNumber.RTL8762D)
			{
				return "0x00a30000";
			}
			else
			{
				return "0x4400000";
			}
		}

		/// <summary>
		/// Returns the choices a selector may offer for one of four enum types; RTL8763E is limited
		/// to a single fixed choice, and any other type gives null.
		/// </summary>
		public static Array QueryOptions(Type type)
		{
            if (type == typeof(CompressMode))
            {
                if (CommonUtil.CurrentPartNum != PartNumber.RTL8763E)
                {
                    return Enum.GetValues(typeof(CompressMode));
                }
                else
			    {
                    // A new one-element array holds the enum's default value, the member whose
                    // underlying value is 0.
                    return new CompressMode[1];
                }
                    
            }
            else if (type == typeof(RLELevel))
            {
                if (CommonUtil.CurrentPartNum != PartNumber.RTL8763E)
                {
                    return Enum.GetValues(typeof(RLELevel));
                }
                else
                {
                    // Unlike CompressMode and ColorSpace, this branch and the RunLength branch
                    // name their single value explicitly.
                    return new RLELevel[1] { RLELevel.Level1 };
                }
            }
            else if (type == typeof(RLERunLength1))
            {
                if (CommonUtil.CurrentPartNum != PartNumber.RTL8763E)
                {
                    return Enum.GetValues(typeof(RLERunLength1));
                }
                else
                {
                    return new RLERunLength1[1] { RLERunLength1.Byte_1 };
                }
            }
            else if (type == typeof(ColorSpace))
                {
                    if (CommonUtil.CurrentPartNum != PartNumber.RTL8763E)
                    {
                        return Enum.GetValues(typeof(ColorSpace));
                    }
                    else
                    {
                        // Like CompressMode, the single element is the default (0) member of
                        // ColorSpace.
                        return new ColorSpace[1];
                    }
                }

                return null;
		}

		/// <summary>
		/// These are the four parts offered for selection; RTL8772F and Unknown have IC families in
		/// dictPartNumICType but are absent from this list.
		/// </summary>
		public static List<PartNumber> PartNumList = new List<PartNumber>()
        {
            PartNumber.RTL8762G, 
            PartNumber.RTL8762D,
            PartNumber.RTL8763E,
            PartNumber.RTL8772G,
        };

        /// <summary>
        /// Short display labels for the same four parts as PartNumList; other part numbers have no
        /// entry, so the indexer throws for them.
        /// </summary>
        public static Dictionary<PartNumber, string> PartNumStrMap = new Dictionary<PartNumber, string>()
        {
            { PartNumber.RTL8762G, "8762G"},
            { PartNumber.RTL8762D, "8762D"},
            { PartNumber.RTL8763E, "8763E"},
            { PartNumber.RTL8772G, "8772G"},
        };

        /// <summary>
        /// Every query that takes a part number starts here; RTL8762G and RTL8772G share
        /// PRIVEVIOBee4, and Unknown and RTL8763E share RTKBB2.
        /// </summary>
        private static Dictionary<PartNumber, ICType> dictPartNumICType = new Dictionary<PartNumber, ICType>()
        {
            {PartNumber.Unknown, ICType.RTKBB2 },
            {PartNumber.RTL8762D, ICType.RTKSBee2 },
            {PartNumber.RTL8762G, ICType.PRIVEVIOBee4 },
            {PartNumber.RTL8772F, ICType.PRIVEVIOBee3Pro },
            {PartNumber.RTL8763E, ICType.RTKBB2 },
            {PartNumber.RTL8772G, ICType.PRIVEVIOBee4 }
        };

        /// <summary>
        /// PRIVEVIOBee2 has no entry, so QueryICTypeScreenSize returns its 320x320 fallback for
        /// that family.
        /// </summary>
        private static Dictionary<ICType, Size> dictICTypeScreenSize = new Dictionary<ICType, Size>()
        {
            { ICType.PRIVEVIOBee3Pro, new Size(454, 454) },
            { ICType.PRIVEVIOBee4, new Size(480, 480) },
            { ICType.RTKSBee2, new Size(480, 320) },
            { ICType.RTKBB2, new Size(454, 454) },
        };

        /// <summary>
        /// This table must stay declared above dictICTypeToolBoxItemData, because static field
        /// initializers run in textual order and the toolbox lists read it; moved below, it would
        /// still be null and type initialization would fail.
        /// </summary>
        private static Dictionary<WidgetType, string> dictWidgetIconSource = new Dictionary<WidgetType, string>()
        {
            { WidgetType.Text, "/RVisualDesigner;component/Images/text.png" },
            { WidgetType.Button, "/RVisualDesigner;component/Images/button.png" },
            { WidgetType.Image, "/RVisualDesigner;component/Images/image.png" },
            { WidgetType.TabView, "/RVisualDesigner;component/Images/tabview.png" },
            { WidgetType.Page, "/RVisualDesigner;component/Images/page.png" },
            { WidgetType.Win, "/RVisualDesigner;component/Images/win.png" },
            { WidgetType.SeekBar, "/RVisualDesigner;component/Images/progress.png" },
            { WidgetType.ImageSeekBar, "" },
            { WidgetType.Switch, "/RVisualDesigner;component/Images/switch.png" },
            { WidgetType.Arc, "" },
        };

        /// <summary>
        /// Only PRIVEVIOBee3Pro offers Arc, and no family offers SeekBar even though it has an
        /// icon. Each list is built once and shared by all callers.
        /// </summary>
        private static Dictionary<ICType, List<ToolBoxItemData>> dictICTypeToolBoxItemData = new Dictionary<ICType, List<ToolBoxItemData>>()
        {
            {ICType.PRIVEVIOBee3Pro,
                new List<ToolBoxItemData>
                {
                    new ToolBoxItemData(){ItemName=WidgetType.Text.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Text]},
                    new ToolBoxItemData(){ItemName=WidgetType.Button.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Button]},
                    new ToolBoxItemData(){ItemName=WidgetType.Image.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Image]},
                    new ToolBoxItemData(){ItemName=WidgetType.TabView.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.TabView]},
                    new ToolBoxItemData(){ItemName=WidgetType.Page.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Page]},
                    new ToolBoxItemData(){ItemName=WidgetType.Win.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Win]},
                    new ToolBoxItemData(){ItemName=WidgetType.ImageSeekBar.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.ImageSeekBar]},
                    new ToolBoxItemData(){ItemName=WidgetType.Switch.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Switch]},
                    new ToolBoxItemData(){ItemName=WidgetType.Arc.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Arc]},
                }
            },
            {ICType.PRIVEVIOBee4,
                new List<ToolBoxItemData>
                {
                    new ToolBoxItemData(){ItemName=WidgetType.Text.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Text]},
                    new ToolBoxItemData(){ItemName=WidgetType.Button.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Button]},
                    new ToolBoxItemData(){ItemName=WidgetType.Image.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Image]},
                    new ToolBoxItemData(){ItemName=WidgetType.TabView.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.TabView]},
                    new ToolBoxItemData(){ItemName=WidgetType.Page.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Page]},
                    new ToolBoxItemData(){ItemName=WidgetType.Win.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Win]},
                    new ToolBoxItemData(){ItemName=WidgetType.ImageSeekBar.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.ImageSeekBar]},
                    new ToolBoxItemData(){ItemName=WidgetType.Switch.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Switch]},
                }
            },
            {ICType.RTKSBee2,
                new List<ToolBoxItemData>
                {
                    new ToolBoxItemData(){ItemName=WidgetType.Text.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Text]},
                    new ToolBoxItemData(){ItemName=WidgetType.Button.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Button]},
                    new ToolBoxItemData(){ItemName=WidgetType.Image.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Image]},
                    new ToolBoxItemData(){ItemName=WidgetType.TabView.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.TabView]},
                    new ToolBoxItemData(){ItemName=WidgetType.Page.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Page]},
                    new ToolBoxItemData(){ItemName=WidgetType.Win.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Win]},
                    new ToolBoxItemData(){ItemName=WidgetType.ImageSeekBar.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.ImageSeekBar]},
                    new ToolBoxItemData(){ItemName=WidgetType.Switch.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Switch]},
                }
            },
            {ICType.RTKBB2,
                new List<ToolBoxItemData>
                {
                    new ToolBoxItemData(){ItemName=WidgetType.Text.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Text]},
                    new ToolBoxItemData(){ItemName=WidgetType.Button.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Button]},
                    new ToolBoxItemData(){ItemName=WidgetType.Image.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Image]},
                    new ToolBoxItemData(){ItemName=WidgetType.TabView.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.TabView]},
                    new ToolBoxItemData(){ItemName=WidgetType.Page.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Page]},
                    new ToolBoxItemData(){ItemName=WidgetType.Win.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Win]},
                    new ToolBoxItemData(){ItemName=WidgetType.ImageSeekBar.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.ImageSeekBar]},
                    new ToolBoxItemData(){ItemName=WidgetType.Switch.ToString(), ItemIconSource=dictWidgetIconSource[WidgetType.Switch]},
                }
            },
        };
    }
}
