/*
 * Stand-in for Helper\Convert_Tools\ImageConvert.dll, the native image converter that
 * ImageConvertManager.Convert calls (cdecl). The real converter ships beside the program on
 * Windows; this one is built with the machine's C compiler for the tests under Mono, which finds
 * it through the <dllmap> in RVisualDesigner.exe.config.
 *
 * It does no pixel conversion: dst gets a header from the setting (when colorHeadFlag is set),
 * then the bytes of src. Returns 0 on success, 1 when src can't be read, 2 when dst can't be
 * written.
 */
#include <stdint.h>
#include <stdio.h>

/* Laid out as ImageParam.cs declares CompressSetting: six enums, 4 bytes each. */
typedef struct
{
    int32_t compressMode;
    int32_t rleLevel;
    int32_t rleRunLength1;
    int32_t rleRunLength2;
    int32_t yuvSampleMode;
    int32_t blurMode;
} CompressSetting;

/* Laid out as ImageParam.cs declares ImageConvertSetting: bools as 4-byte BOOLs, enums as int32. */
typedef struct
{
    int32_t colorHeadFlag;
    int32_t bigEndianFlag;
    int32_t mixAlphaChannelFlag;
    int32_t compressFlag;
    int32_t scanMode;
    int32_t colorMode;
    CompressSetting compressSetting;
} ImageConvertSetting;

/* Writes value as 4 bytes in the byte order the setting asks for. */
static void put32(FILE *f, uint32_t value, int bigEndian)
{
    for (int i = 0; i < 4; i++)
    {
        int shift = bigEndian ? 24 - 8 * i : 8 * i;
        fputc((value >> shift) & 0xFF, f);
    }
}

int Convert(const char *src, const char *dst, ImageConvertSetting setting)
{
    FILE *in = fopen(src, "rb");
    if (in == NULL)
    {
        return 1;
    }
    fseek(in, 0, SEEK_END);
    long size = ftell(in);
    fseek(in, 0, SEEK_SET);

    FILE *out = fopen(dst, "wb");
    if (out == NULL)
    {
        fclose(in);
        return 2;
    }
    if (setting.colorHeadFlag)
    {
        /* Header: scan mode, color mode, flags, compress mode, then the size of the data. */
        fputc(setting.scanMode, out);
        fputc(setting.colorMode, out);
        fputc((setting.bigEndianFlag ? 1 : 0) | (setting.mixAlphaChannelFlag ? 2 : 0) | (setting.compressFlag ? 4 : 0), out);
        fputc(setting.compressFlag ? setting.compressSetting.compressMode : 0xFF, out);
        put32(out, (uint32_t)size, setting.bigEndianFlag);
    }
    int c;
    while ((c = fgetc(in)) != EOF)
    {
        fputc(c, out);
    }
    fclose(in);
    fclose(out);
    return 0;
}
