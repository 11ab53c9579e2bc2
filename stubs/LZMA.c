/*
 * Stand-in for the native LZMA.dll that NewSoftSpaceBasicAccessor calls (not shipped with the
 * project). It exports LzmaCompress with the parameter types of the C# declaration and hands the
 * work to the LZMA SDK encoder (LzmaEnc.c, LzFind.c) that Debian's lzma-dev installs.
 * Built by src/SCRConversionTool.csproj into libLZMA.so beside the exe.
 */
#include <stdlib.h>
#include "LzmaEnc.h"

static void *AllocMemory(void *p, size_t size)
{
    (void)p;
    return malloc(size);
}

static void FreeMemory(void *p, void *address)
{
    (void)p;
    free(address);
}

static ISzAlloc g_alloc = { AllocMemory, FreeMemory };

/* On return destLen holds the compressed length and outPropsSize the length of the props. */
int LzmaCompress(unsigned char *dest, int *destLen, const unsigned char *src, int srcLen,
    unsigned char *outProps, int *outPropsSize, int level, unsigned int dictSize,
    int lc, int lp, int pb, int fb, int numThreads)
{
    CLzmaEncProps props;
    SizeT destSize = (SizeT)*destLen;
    SizeT propsSize = (SizeT)*outPropsSize;
    SRes res;

    LzmaEncProps_Init(&props);
    props.level = level;
    props.dictSize = dictSize;
    props.lc = lc;
    props.lp = lp;
    props.pb = pb;
    props.fb = fb;
    props.numThreads = numThreads;
    res = LzmaEncode(dest, &destSize, src, (SizeT)srcLen, &props, outProps, &propsSize, 0,
        NULL, &g_alloc, &g_alloc);
    *destLen = (int)destSize;
    *outPropsSize = (int)propsSize;
    return res;
}
