using System;
using System.Runtime.InteropServices;

namespace SolriTor.GUIProject.Manager
{
    /// <summary>
    /// Color space
    /// </summary>
    public enum ColorSpace
    {
        /// <summary>
        /// These have no explicit values and pass as 0 to 5 in this order, so inserting or
        /// reordering members changes what is sent.
        /// </summary>
        RGB565,
        RTKARGB,
        RTKRGAB,
        RGB,
        RGBA,
        BINARY,
    }

    /// <summary>
    /// Compress mode
    /// </summary>
    public enum CompressMode
    {
        /// <summary>
        /// Same rule applies here: the values are 0 to 3 by position.
        /// </summary>
        RLE,
        FastLz,
        Yuv_Sample_Blur_FastLz,
        Yuv_Sample_Blur
    }

    /// <summary>
    /// The YUV sample mode
    /// </summary>
    public enum YUVSampleMode
    {
        Yuv444 = 0,
        Yuv422 = 1,
        Yuv411 = 2
    }
    /// <summary>
    /// The blur mode of yuv sample mode
    /// </summary>
    public enum BlurMode
    {
        Bit0 = 0,
        Bit1 = 1,
        Bit2 = 2,
        /// <summary>
        /// The value is sent, not the name: Bit4 is 3.
        /// </summary>
        Bit4 = 3,
    }

    /// <summary>
    /// RLE level
    /// </summary>
    public enum RLELevel
    {
        /// <summary>
        /// Starts at 1, as do both run lengths, so a zeroed CompressSetting holds values no member
        /// names.
        /// </summary>
        Level1 = 1,
        Level2 = 2,
    }

    /// <summary>
    /// RLE first run length
    /// </summary>
    public enum RLERunLength1
    {
        Byte_1 = 1,
        Byte_2 = 2,
    }

    /// <summary>
    /// RLE second run length
    /// </summary>
    public enum RLERunLength2
    {
        Byte_1 = 1,
        Byte_2 = 2,
    }

    /// <summary>
    /// Render mode (bits per pixel)
    /// </summary>
    public enum RenderMode
    {
        /// <summary>
        /// Each value equals its bits per pixel.
        /// </summary>
        Bit_1 = 1,
        Bit_4 = 4,
        Bit_8 = 8,
    }

    /// <summary>
    /// Scan mode
    /// </summary>
    public enum ScanMode
    {
        Horizontal = 0,
        Vertical = 1,
    }

    /// <summary>
    /// Image convert setting for compress
    /// </summary>
    /// 
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct CompressSetting
    {
        /// <summary>
        /// Field order is the native layout. Six 4-byte enums make this struct 24 bytes.
        /// </summary>
        public CompressMode compressMode;
        public RLELevel rleLevel;
        public RLERunLength1 rleRunLength1;
        public RLERunLength2 rleRunLength2;
        public YUVSampleMode yuvSampleMode;
        public BlurMode blurMode;
    }

    /// <summary>
    /// Sequential with Pack 1 for marshaling. With default marshaling each bool and enum takes 4
    /// bytes, so this struct is 4×4 + 2×4 + 24 = 48 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct ImageConvertSetting
    {
        public bool colorHeadFlag;
        public bool bigEndianFlag;
        public bool mixAlphaChannelFlag;
        public bool compressFlag;
        public ScanMode scanMode;
        public ColorSpace colorMode;
        //It needs to be instance as that one instead assign with null.
        public CompressSetting compressSetting;
    }

    //====<Setting for Font>
    /// <summary>
    /// The type of font: rasterized、vector
    /// </summary>
    public enum FontType
    {
        Rasterized = 0,
        /// <summary>
        /// Vector is 1; IsVector tests for this member only.
        /// </summary>
        Vector
    }

    /// <summary>
    /// The address of each char
    /// </summary>
    public enum IndexMethod
    {
        Address = 0,
        Offset
    }

    /// <summary>
    /// the font text type
    /// </summary>
    public enum TextType
    {
        Range = 0,
        Random
    }

    /// <summary>
    /// Font Setting
    /// </summary>
    public struct FontConvertSetting
    {
        /// <summary>
        /// This struct has no StructLayout, and its arrays are null in a default value.
        /// </summary>
        public string fontName;
        public FontType fontType;
        public string[] codePage;
        public string[] cstPaths;
        public TextType textType;
        public CustomerVals[] customerVals;
        public FontSet fontSet;
    }

    /// <summary>
    /// Font size
    /// </summary>
    public struct FontSet
    {
        public bool isBold;
        public bool isItalic;
        public ScanMode scanMode;
        /// <summary>
        /// A byte, so sizes range from 0 to 255.
        /// </summary>
        public byte fontSize;
        public RenderMode renderMode;
        public IndexMethod indexMethod;
    }

    public struct CustomerVals
    {
        /// <summary>
        /// UInt16, so each bound ranges from 0 to 65535.
        /// </summary>
        public UInt16 firstVal;  //start
        public UInt16 endVal;    //end
    }
}
