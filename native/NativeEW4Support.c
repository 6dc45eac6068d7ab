/*
 * NativeEW4Support: native support kernels of EW4App for the ACC filters
 * (FilterAccImpact, FilterImOrientation, FilterAccInclination).
 * Built as libNativeEW4Support.so; Mono loads it for DllImport("NativeEW4Support.dll").
 * C# bool (by value and out) crosses as a 4-byte int.
 */
#include <stdlib.h>
#include <string.h>
#if defined(__i386__) || defined(__x86_64__)
#include <cpuid.h>
#endif
#if defined(__SSE__)
#include <xmmintrin.h>
#endif

void TestMMXFeatures(int* pbMMX, int* pbSSE)
{
    int bMMX = 0, bSSE = 0;
#if defined(__i386__) || defined(__x86_64__)
    unsigned int a, b, c, d;
    if (__get_cpuid(1, &a, &b, &c, &d))
    {
        bMMX = (d & bit_MMX) != 0;
        bSSE = (d & bit_SSE) != 0;
    }
#endif
    if (pbMMX) *pbMMX = bMMX;
    if (pbSSE) *pbSSE = bSSE;
}

float FastVectorizedDotProduct(const float* pfData1, const float* pfData2, int dataLength, int bUseSSE)
{
    float fSum = 0.0f;
    int k = 0;
#if defined(__SSE__)
    if (bUseSSE)
    {
        float afPart[4];
        __m128 vSum = _mm_setzero_ps();
        for (; k + 4 <= dataLength; k += 4)
            vSum = _mm_add_ps(vSum, _mm_mul_ps(_mm_loadu_ps(pfData1 + k), _mm_loadu_ps(pfData2 + k)));
        _mm_storeu_ps(afPart, vSum);
        fSum = (afPart[0] + afPart[1]) + (afPart[2] + afPart[3]);
    }
#else
    (void)bUseSSE;
#endif
    for (; k < dataLength; k++)
        fSum += pfData1[k] * pfData2[k];
    return fSum;
}

static float* AlignedAllocFloats(int dataLength)
{
    void* p = NULL;
    size_t n = dataLength > 0 ? (size_t)dataLength : 1;
    if (posix_memalign(&p, 16, n * sizeof(float)) != 0)
        return NULL;
    return (float*)p;
}

float* AlignedMallocDouble(const double* pfData, int dataLength)
{
    float* p = AlignedAllocFloats(dataLength);
    int k;
    if (p)
        for (k = 0; k < dataLength; k++)
            p[k] = (float)pfData[k];
    return p;
}

float* AlignedMallocFloat(const float* pfData, int dataLength)
{
    float* p = AlignedAllocFloats(dataLength);
    if (p && dataLength > 0)
        memcpy(p, pfData, (size_t)dataLength * sizeof(float));
    return p;
}

void AssignReverseOrder(float* pfTarget, const float* pfData, int startIdx, int length)
{
    int k;
    for (k = 0; k < length; k++)
        pfTarget[k] = pfData[startIdx + length - 1 - k];
}

void AlignedFree(void* p)
{
    free(p);
}
