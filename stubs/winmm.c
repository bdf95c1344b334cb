/* Stand-in for Windows' winmm.dll on Linux: timeSetEvent / timeKillEvent with one pthread per timer;
   not Microsoft's code. Deadlines are absolute CLOCK_MONOTONIC times waited for on a condition
   variable, so timeKillEvent wakes the thread at once; it joins the thread, so no callback runs after
   it returns. A timer may kill itself from inside its own callback. Flags: TIME_PERIODIC (1) or
   one-shot (0), optionally TIME_KILL_SYNCHRONOUS (0x100); the event-handle modes are not supported.
   Each callback runs on a short-lived thread that the timer thread starts and joins: Mono waits at exit
   for every live thread that has run managed code, so a long-lived calling thread would keep the
   process from exiting while a timer is still set, which Windows does not do (see exiting.h). */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>
#include "exiting.h"

typedef void (*TIMECALLBACK)(uint32_t id, uint32_t msg, uintptr_t user, uintptr_t dw1, uintptr_t dw2);
#define TIME_PERIODIC 1
#define TIME_KILL_SYNCHRONOUS 0x100
#define MMSYSERR_INVALPARAM 11

typedef struct timer {
    uint32_t id, delay;
    int periodic, stop;            /* stop: 1 = killed by another thread (it joins and frees), 2 = self-kill */
    TIMECALLBACK cb; uintptr_t user;
    pthread_t th; pthread_cond_t cv; struct timer *next;
} timer;
static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static timer *timers;
static uint32_t next_id = 1;

static int unlink_timer(timer *t) {   /* with mu held; 1 if it was still listed */
    for (timer **p = &timers; *p; p = &(*p)->next) if (*p == t) { *p = t->next; return 1; }
    return 0;
}
static void release(timer *t) { pthread_detach(t->th); pthread_cond_destroy(&t->cv); free(t); }

static __thread timer *in_callback;            /* set on the thread running a timer's callback */
static void *fire(void *arg) {
    timer *t = arg;
    in_callback = t;
    t->cb(t->id, 0, t->user, 0, 0);
    return NULL;
}
static void *run(void *arg) {
    timer *t = arg;
    struct timespec due, now;
    clock_gettime(CLOCK_MONOTONIC, &due);
    for (;;) {
        due.tv_nsec += (long)t->delay * 1000000L;
        due.tv_sec += due.tv_nsec / 1000000000L; due.tv_nsec %= 1000000000L;
        clock_gettime(CLOCK_MONOTONIC, &now);   /* after a long callback, don't fire a burst to catch up */
        if ((now.tv_sec - due.tv_sec) * 1000 + (now.tv_nsec - due.tv_nsec) / 1000000 > (long)t->delay) due = now;
        pthread_mutex_lock(&mu);
        while (!t->stop && pthread_cond_timedwait(&t->cv, &mu, &due) != ETIMEDOUT) {}
        int stop = t->stop;
        pthread_mutex_unlock(&mu);
        if (stop == 2) release(t);               /* killed from inside its own callback */
        if (stop) return NULL;
        pthread_t c;                             /* callbacks stay serialised: the caller is joined */
        if (!runtime_exiting() && pthread_create(&c, NULL, fire, t) == 0) pthread_join(c, NULL);
        if (!t->periodic) break;
    }
    pthread_mutex_lock(&mu);                     /* one-shot fired: free itself unless timeKillEvent is joining */
    int mine = unlink_timer(t) || t->stop == 2;
    pthread_mutex_unlock(&mu);
    if (mine) release(t);
    return NULL;
}

uint32_t timeSetEvent(uint32_t delay, uint32_t resolution, TIMECALLBACK cb, uintptr_t user, uint32_t flags) {
    (void)resolution;
    if (!cb || (flags & ~(uint32_t)(TIME_PERIODIC | TIME_KILL_SYNCHRONOUS))) return 0;
    timer *t = calloc(1, sizeof *t);
    t->delay = delay ? delay : 1; t->periodic = flags & TIME_PERIODIC; t->cb = cb; t->user = user;
    pthread_condattr_t ca;
    pthread_condattr_init(&ca); pthread_condattr_setclock(&ca, CLOCK_MONOTONIC);
    pthread_cond_init(&t->cv, &ca); pthread_condattr_destroy(&ca);
    pthread_mutex_lock(&mu);
    t->id = next_id++; if (!next_id) next_id = 1;
    t->next = timers; timers = t;
    if (pthread_create(&t->th, NULL, run, t)) {
        unlink_timer(t); pthread_mutex_unlock(&mu);
        pthread_cond_destroy(&t->cv); free(t);
        return 0;
    }
    uint32_t id = t->id;
    pthread_mutex_unlock(&mu);
    return id;
}

uint32_t timeKillEvent(uint32_t id) {
    pthread_mutex_lock(&mu);
    timer *t = timers;
    while (t && t->id != id) t = t->next;
    if (!t) { pthread_mutex_unlock(&mu); return MMSYSERR_INVALPARAM; }
    int self = in_callback == t;
    unlink_timer(t);
    t->stop = self ? 2 : 1;
    pthread_cond_signal(&t->cv);
    pthread_mutex_unlock(&mu);
    if (self) return 0;                          /* the timer thread frees it after the callback returns */
    pthread_join(t->th, NULL);                   /* no callback of this timer runs after this */
    pthread_cond_destroy(&t->cv); free(t);
    return 0;
}
