/* Stand-in for Windows' kernel32.dll on Linux: critical sections as recursive pthread mutexes, plus the
   Copy/Move/Fill/ZeroMemory helpers that /etc/mono/config otherwise maps to Mono's __Internal (a
   per-assembly <dllmap> to this library replaces that global map). Not Microsoft's code.
   The managed CRITICAL_SECTION (App/FrameProcess.cs) is 40 bytes on 64-bit, too small for a
   pthread_mutex_t, and may be moved by the GC, so it only holds a pointer to a heap mutex in its
   first field (DebugInfo). */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    pthread_mutex_t *mutex;   /* DebugInfo on Windows */
    int32_t LockCount, RecursionCount;
    void *OwningThread, *LockSemaphore;
    uint32_t SpinCount;
} CRITICAL_SECTION;

static pthread_mutex_t init_mu = PTHREAD_MUTEX_INITIALIZER;

static pthread_mutex_t *new_mutex(void) {
    pthread_mutexattr_t a;
    pthread_mutex_t *m = malloc(sizeof *m);
    pthread_mutexattr_init(&a);
    pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);   /* Win32 critical sections are re-entrant */
    pthread_mutex_init(m, &a);
    pthread_mutexattr_destroy(&a);
    return m;
}
void InitializeCriticalSection(CRITICAL_SECTION *cs) {
    memset(cs, 0, sizeof *cs);
    cs->mutex = new_mutex();
}
int InitializeCriticalSectionAndSpinCount(CRITICAL_SECTION *cs, uint32_t spin) {
    InitializeCriticalSection(cs);
    cs->SpinCount = spin;
    return 1;
}
static pthread_mutex_t *get(CRITICAL_SECTION *cs) {   /* tolerate a never-initialised (zeroed) section */
    if (!cs->mutex) {
        pthread_mutex_lock(&init_mu);
        if (!cs->mutex) cs->mutex = new_mutex();
        pthread_mutex_unlock(&init_mu);
    }
    return cs->mutex;
}
void EnterCriticalSection(CRITICAL_SECTION *cs) { pthread_mutex_lock(get(cs)); }
void LeaveCriticalSection(CRITICAL_SECTION *cs) { if (cs->mutex) pthread_mutex_unlock(cs->mutex); }
void DeleteCriticalSection(CRITICAL_SECTION *cs) {
    if (cs->mutex) { pthread_mutex_destroy(cs->mutex); free(cs->mutex); cs->mutex = NULL; }
}

void CopyMemory(void *d, const void *s, size_t n) { memmove(d, s, n); }
void MoveMemory(void *d, const void *s, size_t n) { memmove(d, s, n); }
void FillMemory(void *d, size_t n, uint8_t v) { memset(d, v, n); }
void ZeroMemory(void *d, size_t n) { memset(d, 0, n); }
