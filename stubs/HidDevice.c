/* Stand-in for the vendor's HidDevice.dll AND for the USB devices behind it: a plain simulated
   keyboard/mouse/pad family for running the program's own HID code on Linux, which records what it is
   sent. Not the vendor's code; the protocol numbers are the ones the program's C# enums define.

   Slots 0..6 = DeviceID: 0 T95U (PID D95E), 1 T99U (D99E), 2 FLX900 (3511), 3 MQ0U5 (A0E5),
   4 MQ0G3 USB (A0E3), 5 MQ0G3 dongle (A003), 6 T95U_B (D95B); all VID 0D62, two interfaces each.
   Interface k (0-based, UsageDevice order) of slot s has ID s*n+k+1 (n = number of interfaces), so
   only the last one announced is a multiple of n: the driver counts as open once both are known.

   Environment:
     HIDSIM_DEVICES  comma-separated slots plugged in at start (unset/empty: none)
     HIDSIM_US=1     HidDevice_GetDevVersion answers 0x3301 (US layout) instead of 0x0101
     HIDSIM_FWVER    firmware version byte returned by GetFeature[3] (default 1)
     HIDSIM_LOG      file to append one line per call/event to: "HH:MM:SS.mmm slot=N Call hex..."
     HIDSIM_CONTROL  file polled every 100 ms; each line appended after the library started is run:
                       plug N | unplug N | report N hex hex ... (padded to 64 bytes)
                       boot N  = unplug N, and its boot loader is present until plug N or flash
                       flash   = every board in its boot loader is plugged again as itself
                       gamemode N v  = report N 30 FF 0C v      winlock N v = report N 30 FF 0B v
                       hotkey N bri colour effect speed = report N 30 FF FF bri colour effect speed
                       noecho N v    = slot N sends no echo (below) while v is non-zero
                     (convenience values are decimal or 0x-hex; a truncated file is read from its start)
   Echo: the read callback gets [30 cmd 00 FF 00...] after DEFAULT, and after the last Write of a bulk
   transfer: MACRO_SETTING / KEY_MARTIX_SETTING / PER_KEY announce b4 Writes, DPI_SETTING one.
   Calls the device refuses (slot not plugged or not opened, unknown interface Id) return FALSE and are
   logged with "-FAIL" after the call name.
   Notifications (msg to the hwnd given to HidDevice_Open, WParam 1, LParam = DEVICE_STATE* below
   2 GiB, never freed) and read callbacks (64-byte reports) are issued in order by one worker thread of
   this library, never from the caller's thread and never while holding the library's lock; each
   callback runs on a short-lived thread the worker joins (see exiting.h).
   Boot loaders (VID:PID 0D62:8888 for slots 0, 1, 3 and 6; 0603:1020 for slot 2; 1915:52DF for slots 4
   and 5) are USB devices only: the program finds them through WMI, whose stand-in (Management.cs) asks
   HidSim_CountPresent, an export of this stand-in alone. */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <time.h>
#include <unistd.h>
#include "exiting.h"
#ifndef MAP_32BIT
#define MAP_32BIT 0
#endif

#define NSLOT 7
#define MAXIF 10
#define BULK_MAX 16
typedef void (*ReadCallBack)(int32_t id, void *buf, int32_t len);   /* StdCall = plain C on x86-64 */
extern int PostMessageW(intptr_t hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam);   /* libuser32.so */

#pragma pack(push, 1)
typedef struct { int32_t bOpen; uint16_t ID, VID, PID, Usage, UsagePage; } DEVICE_STATE;   /* 14 bytes */
typedef struct { uint32_t Usage, UsagePage; } USAGE_DEVICE;
typedef struct { uint32_t VendorID, ProductID, DeviceNumber; USAGE_DEVICE UsageDevice[MAXIF]; } CAPTURE_HID_DEVICE;
#pragma pack(pop)

enum {   /* FWDefine_*.ProFunByte / CmdByte, CmdFun_T2.CmdByte_FW */
    PF_DEFAULT = 0x01, PF_LED_OFF = 0x02, PF_RGB_SETTING = 0x04, PF_MACRO_SETTING = 0x0A,
    PF_KEY_MARTIX_SETTING = 0x0B, PF_PER_KEY = 0x0C, PF_DPI_SETTING = 0x10, PF_AP_CHECK = 0x13,
    CMD_DESK_STATE_BIT_SYNC_GET = 0x20, CMD_SET = 0x30,
    T2_LED_COLOR_SET = 0x40, T2_SYNC_SET = 0x41, T2_SYNC_DATA_SET = 0x42
};
static const uint16_t default_pid[NSLOT] = { 0xD95E, 0xD99E, 0x3511, 0xA0E5, 0xA0E3, 0xA003, 0xD95B };
static const uint16_t boot_vid[NSLOT] = { 0x0D62, 0x0D62, 0x0603, 0x0D62, 0x1915, 0x1915, 0x0D62 };
static const uint16_t boot_pid[NSLOT] = { 0x8888, 0x8888, 0x1020, 0x8888, 0x52DF, 0x52DF, 0x8888 };

typedef struct {
    CAPTURE_HID_DEVICE cap;
    int plugged, opened, boot, noecho;            /* boot: its boot loader is present instead */
    intptr_t hwnd; uint32_t msg;
    ReadCallBack cb;
    uint8_t led_on, rgb[3], last;                 /* state read back through GetFeature */
    uint8_t bulk_cmd; int bulk_want, bulk_got;     /* pending bulk transfer (Writes after a header) */
    uint8_t bulk[BULK_MAX * 64], matrix[512];
} Slot;

typedef struct job {                                /* worker queue: a notification or an input report */
    struct job *next; int slot, notify, tries;
    intptr_t hwnd; uint32_t msg; DEVICE_STATE *st; uint8_t data[64];
    ReadCallBack cb; int32_t id;
} job;

static Slot slots[NSLOT];
static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER, logmu = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv;
static pthread_once_t once = PTHREAD_ONCE_INIT;
static job *qhead, *qtail;
static int us_layout;
static uint8_t fwver = 1;
static FILE *logfile;
static const char *ctl_path;
static long ctl_off;

/* ---------- log ---------- */
static void logf_(int slot, const uint8_t *b, size_t n, const char *fmt, ...) {
    if (!logfile) return;
    char what[256], hex[3 * 512 + 1] = "";
    va_list ap; va_start(ap, fmt); vsnprintf(what, sizeof what, fmt, ap); va_end(ap);
    if (n > 512) n = 512;
    for (size_t i = 0; i < n; i++) sprintf(hex + 3 * i, " %02X", b[i]);
    struct timespec ts; struct tm tm;
    clock_gettime(CLOCK_REALTIME, &ts); localtime_r(&ts.tv_sec, &tm);
    pthread_mutex_lock(&logmu);
    fprintf(logfile, "%02d:%02d:%02d.%03ld slot=%d %s%s\n", tm.tm_hour, tm.tm_min, tm.tm_sec,
            ts.tv_nsec / 1000000, slot, what, hex);
    fflush(logfile);
    pthread_mutex_unlock(&logmu);
}

/* ---------- worker queue (call with mu held) ---------- */
static void enqueue(job *j) {
    if (qtail) qtail->next = j; else qhead = j;
    qtail = j;
    pthread_cond_signal(&cv);
}
static void queue_report(int slot, const uint8_t *b, size_t n) {
    job *j = calloc(1, sizeof *j);
    j->slot = slot; memcpy(j->data, b, n > 64 ? 64 : n);
    enqueue(j);
}
static void echo(int slot, uint8_t cmd) {
    uint8_t r[4] = { CMD_SET, cmd, 0, 0xFF };
    if (slots[slot].noecho) { logf_(slot, r, sizeof r, "Echo withheld"); return; }
    queue_report(slot, r, sizeof r);
}
static int nif(const Slot *s) { int n = (int)s->cap.DeviceNumber; return n < 1 ? 1 : n > MAXIF ? MAXIF : n; }
static int valid_id(int slot, uint32_t id) { int n = nif(&slots[slot]); return id >= (uint32_t)(slot * n + 1) && id <= (uint32_t)(slot * n + n); }

static DEVICE_STATE *new_state(void) {   /* below 2 GiB: only 32 bits of LParam survive the X message */
    static uint8_t *arena; static size_t left;
    if (left < sizeof(DEVICE_STATE)) {
        void *p = mmap(NULL, 4096, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
        if (p == MAP_FAILED) return NULL;
        arena = p; left = 4096;
    }
    DEVICE_STATE *d = (DEVICE_STATE *)arena;
    arena += sizeof *d; left -= sizeof *d;
    return d;
}
static void announce(int slot, int open) {   /* one notification per interface, in UsageDevice order */
    Slot *s = &slots[slot];
    if (!s->opened) return;
    for (int k = 0, n = nif(s); k < n; k++) {
        DEVICE_STATE *d = new_state();
        if (!d) { logf_(slot, NULL, 0, "Notify FAILED: no memory below 2 GiB"); return; }
        d->bOpen = open; d->ID = (uint16_t)(slot * n + k + 1);
        d->VID = (uint16_t)s->cap.VendorID; d->PID = (uint16_t)s->cap.ProductID;
        d->Usage = (uint16_t)s->cap.UsageDevice[k].Usage; d->UsagePage = (uint16_t)s->cap.UsageDevice[k].UsagePage;
        job *j = calloc(1, sizeof *j);
        j->slot = slot; j->notify = 1; j->hwnd = s->hwnd; j->msg = s->msg; j->st = d;
        enqueue(j);
    }
}
static void set_plugged(int slot, int on) {
    Slot *s = &slots[slot];
    if (s->plugged == on) { logf_(slot, NULL, 0, "%s: already %s", on ? "plug" : "unplug", on ? "plugged" : "unplugged"); return; }
    s->plugged = on; s->bulk_want = 0;
    announce(slot, on);
}

/* ---------- control file (worker thread) ---------- */
static void control_line(char *line) {
    char cmd[16]; int slot = -1, pos = 0;
    line[strcspn(line, "\r\n")] = 0;
    if (sscanf(line, "%15s %d%n", cmd, &slot, &pos) < 2 || slot < 0 || slot >= NSLOT) {
        int words = sscanf(line, "%15s", cmd);
        if (words == 1 && !strcmp(cmd, "flash")) {
            logf_(-1, NULL, 0, "Control %s", line);
            pthread_mutex_lock(&mu);
            for (int i = 0; i < NSLOT; i++)
                if (slots[i].boot) { slots[i].boot = 0; set_plugged(i, 1); }
            pthread_mutex_unlock(&mu);
        } else if (words == 1 && cmd[0] != '#') logf_(-1, NULL, 0, "Control ignored: %s", line);
        return;
    }
    logf_(slot, NULL, 0, "Control %s", line);
    uint8_t r[64] = { 0 }; int n = 0; char *p = line + pos, *e;
    if (!strcmp(cmd, "report")) {
        for (unsigned long v; n < 64 && (v = strtoul(p, &e, 16), e != p); p = e) r[n++] = (uint8_t)v;
    } else {
        const char *pre = !strcmp(cmd, "gamemode") ? "\x30\xFF\x0C" : !strcmp(cmd, "winlock") ? "\x30\xFF\x0B"
                        : !strcmp(cmd, "hotkey") ? "\x30\xFF\xFF" : NULL;
        if (pre) {
            memcpy(r, pre, 3); n = 3;
            for (long v; n < 7 && (v = strtol(p, &e, 0), e != p); p = e) r[n++] = (uint8_t)v;
        }
    }
    pthread_mutex_lock(&mu);
    if (!strcmp(cmd, "boot")) { slots[slot].boot = 1; set_plugged(slot, 0); }
    else if (!strcmp(cmd, "plug") || !strcmp(cmd, "unplug")) {
        if (cmd[0] == 'p') slots[slot].boot = 0;
        set_plugged(slot, cmd[0] == 'p');
    }
    else if (!strcmp(cmd, "noecho")) slots[slot].noecho = (int)strtol(p, NULL, 0);
    else if (n) queue_report(slot, r, 64);
    else logf_(slot, NULL, 0, "Control ignored: %s", line);
    pthread_mutex_unlock(&mu);
}
static void poll_control(void) {
    FILE *f = fopen(ctl_path, "r");
    char *line = NULL; size_t cap = 0; ssize_t n;
    if (!f) return;
    fseek(f, 0, SEEK_END);
    if (ftell(f) < ctl_off) ctl_off = 0;               /* truncated or re-created: start over */
    fseek(f, ctl_off, SEEK_SET);
    while ((n = getline(&line, &cap, f)) > 0 && line[n - 1] == '\n') {   /* an incomplete last line waits */
        ctl_off += (long)n;
        control_line(line);
    }
    free(line);
    fclose(f);
}

static void *call_back(void *arg) { job *j = arg; j->cb(j->id, j->data, 64); return NULL; }
static double now_s(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec / 1e9; }

static void *worker(void *arg) {
    (void)arg;
    double last_poll = 0;
    pthread_mutex_lock(&mu);
    for (;;) {
        while (qhead) {
            job *j = qhead; Slot *s = &slots[j->slot];
            if (j->notify) {
                pthread_mutex_unlock(&mu);
                int ok = PostMessageW(j->hwnd, j->msg, 1, (intptr_t)j->st);
                logf_(j->slot, NULL, 0, "Notify bOpen=%d ID=%u VID=%04X PID=%04X Usage=%X Page=%X hwnd=0x%lx msg=0x%X %s",
                      j->st->bOpen, j->st->ID, j->st->VID, j->st->PID, j->st->Usage, j->st->UsagePage,
                      (long)j->hwnd, j->msg, ok ? "posted" : "post FAILED");
                if (!ok && ++j->tries < 3) { usleep(20000); pthread_mutex_lock(&mu); continue; }   /* brief retry, keeps order */
                pthread_mutex_lock(&mu);
                qhead = j->next; if (!qhead) qtail = NULL;
                free(j);
            } else {
                qhead = j->next; if (!qhead) qtail = NULL;
                ReadCallBack cb = s->plugged && s->opened ? s->cb : NULL;
                int32_t id = j->slot * nif(s) + 1;
                pthread_mutex_unlock(&mu);
                logf_(j->slot, j->data, 64, cb ? "Callback" : "Callback dropped (not plugged/opened or no callback)");
                if (cb && !runtime_exiting()) {   /* short-lived thread: nothing for Mono to wait for at exit */
                    pthread_t c; j->cb = cb; j->id = id;
                    if (pthread_create(&c, NULL, call_back, j) == 0) pthread_join(c, NULL);
                }
                free(j);
                pthread_mutex_lock(&mu);
            }
        }
        if (ctl_path && now_s() - last_poll >= 0.1) {
            pthread_mutex_unlock(&mu);
            poll_control();
            last_poll = now_s();
            pthread_mutex_lock(&mu);
        }
        if (!qhead) {
            struct timespec due; clock_gettime(CLOCK_MONOTONIC, &due);
            due.tv_nsec += 100000000L; if (due.tv_nsec >= 1000000000L) { due.tv_sec++; due.tv_nsec -= 1000000000L; }
            pthread_cond_timedwait(&cv, &mu, &due);
        }
    }
    return NULL;
}

static void init(void) {
    const char *v;
    for (int i = 0; i < NSLOT; i++) {
        CAPTURE_HID_DEVICE *c = &slots[i].cap;
        c->VendorID = 0x0D62; c->ProductID = default_pid[i]; c->DeviceNumber = 2;
        c->UsageDevice[0].Usage = i == 2 ? 2 : 1; c->UsageDevice[0].UsagePage = i == 2 ? 0xFF00 : 0xFF01;
        c->UsageDevice[1].Usage = 1;              c->UsageDevice[1].UsagePage = i == 2 ? 0xFF00 : 0xFF02;
        slots[i].led_on = 1;
    }
    if ((v = getenv("HIDSIM_DEVICES")))
        for (char *e; *v; v = *e ? e + 1 : e) {
            long s = strtol(v, &e, 10);
            if (e != v && s >= 0 && s < NSLOT) slots[s].plugged = 1;
            while (*e && *e != ',') e++;
        }
    us_layout = (v = getenv("HIDSIM_US")) && atoi(v) == 1;
    if ((v = getenv("HIDSIM_FWVER")) && *v) fwver = (uint8_t)strtol(v, NULL, 0);
    if ((v = getenv("HIDSIM_LOG")) && *v) logfile = fopen(v, "a");
    if ((v = getenv("HIDSIM_CONTROL")) && *v) {
        ctl_path = strdup(v);
        FILE *f = fopen(ctl_path, "r");                  /* only lines appended from now on count */
        if (f) { fseek(f, 0, SEEK_END); ctl_off = ftell(f); fclose(f); }
    }
    pthread_condattr_t ca; pthread_condattr_init(&ca); pthread_condattr_setclock(&ca, CLOCK_MONOTONIC);
    pthread_cond_init(&cv, &ca); pthread_condattr_destroy(&ca);
    pthread_t th;
    if (pthread_create(&th, NULL, worker, NULL) == 0) pthread_detach(th);
}
static Slot *lock_slot(uint32_t slot) {   /* NULL for a bad slot; otherwise returns with mu held */
    pthread_once(&once, init);
    if (slot >= NSLOT) return NULL;
    pthread_mutex_lock(&mu);
    return &slots[slot];
}

/* ---------- exports ---------- */
float HidDevice_Version(uint16_t *buf) {
    const char *v = "HIDSIM 1.0";
    if (buf) { int i = 0; for (; v[i]; i++) buf[i] = (uint16_t)v[i]; buf[i] = 0; }
    return 1.0f;
}
int HidSim_CountPresent(uint32_t vid, uint32_t pid) {   /* USB devices with this VID:PID, for WMI */
    int n = 0;
    pthread_once(&once, init);
    pthread_mutex_lock(&mu);
    for (int i = 0; i < NSLOT; i++)
        n += (slots[i].plugged && slots[i].cap.VendorID == vid && slots[i].cap.ProductID == pid)
           + (slots[i].boot && boot_vid[i] == vid && boot_pid[i] == pid);
    pthread_mutex_unlock(&mu);
    return n;
}
uint16_t HidDevice_GetDevVersion(uint32_t slot) {
    Slot *s = lock_slot(slot); if (!s) return 0;
    uint16_t r = s->plugged ? (us_layout ? 0x3301 : 0x0101) : 0;
    pthread_mutex_unlock(&mu);
    return r;
}
void HidDevice_SetCaptureDevice(const CAPTURE_HID_DEVICE *cap, uint32_t slot) {
    Slot *s = lock_slot(slot); if (!s) return;
    if (cap) s->cap = *cap;
    logf_(slot, NULL, 0, "SetCaptureDevice VID=%04X PID=%04X interfaces=%u", cap ? cap->VendorID : 0, cap ? cap->ProductID : 0, cap ? cap->DeviceNumber : 0);
    pthread_mutex_unlock(&mu);
}
void HidDevice_SetReadCallBack(ReadCallBack cb, uint32_t slot) {
    Slot *s = lock_slot(slot); if (!s) return;
    s->cb = cb;
    pthread_mutex_unlock(&mu);
}
int HidDevice_Open(intptr_t hwnd, uint32_t msg, uint32_t slot) {
    Slot *s = lock_slot(slot); if (!s) return 0;
    s->hwnd = hwnd; s->msg = msg; s->opened = 1;
    logf_(slot, NULL, 0, "Open hwnd=0x%lx msg=0x%X plugged=%d", (long)hwnd, msg, s->plugged);
    if (s->plugged) announce(slot, 1);
    int r = s->plugged;
    pthread_mutex_unlock(&mu);
    return r;
}
void HidDevice_Close(uint32_t slot) {
    Slot *s = lock_slot(slot); if (!s) return;
    s->opened = 0; s->bulk_want = 0;
    logf_(slot, NULL, 0, "Close");
    pthread_mutex_unlock(&mu);
}
int HidDevice_SetFeature(uint32_t id, const uint8_t *buf, uint32_t len, uint32_t slot) {
    Slot *s = lock_slot(slot); if (!s) return 0;
    int ok = s->plugged && s->opened && valid_id(slot, id) && buf && len >= 9;
    logf_(slot, buf, buf ? (len < 64 ? len : 64) : 0, ok ? "SetFeature" : "SetFeature-FAIL");
    if (ok) {
        uint8_t cmd = buf[1];
        if (cmd != T2_SYNC_SET && cmd != T2_SYNC_DATA_SET) s->last = cmd;   /* sync ticks come from a timer thread */
        switch (cmd) {
        case PF_DEFAULT: s->led_on = 1; s->bulk_want = 0; echo(slot, cmd); break;
        case PF_LED_OFF: s->led_on = buf[2] ? 1 : 0; break;
        case PF_RGB_SETTING: memcpy(s->rgb, buf + 4, 3); break;
        case T2_LED_COLOR_SET: memcpy(s->rgb, buf + (slot == 2 ? 2 : 4), 3); break;   /* FLX900: b2..4 */
        case PF_MACRO_SETTING: case PF_KEY_MARTIX_SETTING: case PF_PER_KEY: case PF_DPI_SETTING:
            s->bulk_cmd = cmd; s->bulk_got = 0;
            s->bulk_want = cmd == PF_DPI_SETTING ? 1 : buf[4] < 1 ? 1 : buf[4] > BULK_MAX ? BULK_MAX : buf[4];
            break;
        }
    }
    pthread_mutex_unlock(&mu);
    return ok;
}
int HidDevice_Write(uint32_t id, const uint8_t *buf, uint32_t len, uint32_t slot) {
    Slot *s = lock_slot(slot); if (!s) return 0;
    int ok = s->plugged && s->opened && valid_id(slot, id) && buf && len > 0;
    if (ok && len > 64) len = 64;
    logf_(slot, buf, ok ? len : 0, ok ? "Write" : "Write-FAIL");
    if (ok && s->bulk_want) {
        memcpy(s->bulk + 64 * s->bulk_got, buf, len);
        if (++s->bulk_got == s->bulk_want) {
            if (s->bulk_cmd == PF_KEY_MARTIX_SETTING) memcpy(s->matrix, s->bulk, sizeof s->matrix);
            s->bulk_want = 0;
            echo(slot, s->bulk_cmd);
        }
    }
    pthread_mutex_unlock(&mu);
    return ok;
}
int HidDevice_GetFeature(uint32_t id, uint8_t *buf, uint32_t len, uint32_t slot) {
    Slot *s = lock_slot(slot); if (!s) return 0;
    int ok = s->plugged && s->opened && valid_id(slot, id) && buf && len >= 9;
    if (ok) {
        memset(buf, 0, len);
        buf[1] = s->last; buf[2] = s->led_on; buf[3] = fwver; memcpy(buf + 4, s->rgb, 3);
        if (s->last == PF_AP_CHECK) buf[4] = 1;                         /* dongle: a mouse is linked */
        if (s->last == CMD_DESK_STATE_BIT_SYNC_GET && len > 9)
            memcpy(buf + 8, s->matrix, len - 8 < 504 ? len - 8 : 504);
        else
            buf[8] = (uint8_t)(0xFF - (buf[1] + buf[2] + buf[3] + buf[4] + buf[5] + buf[6] + buf[7]));
    }
    logf_(slot, buf, ok ? len : 0, ok ? "GetFeature" : "GetFeature-FAIL");
    pthread_mutex_unlock(&mu);
    return ok;
}
