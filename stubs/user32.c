/* Stand-in for Windows' user32.dll on Linux/X11 under Mono's WinForms (XplatUIX11); not Microsoft's code.
   - FindWindowW/A: Mono windows carry no class name, so the search is by caption among top-level
     windows. A search by window name takes the topmost match, as Windows does. A search by class
     name alone matches the caption too (the program's message windows are captioned with their
     class name) and takes the earliest-made match: a message window is made before the form that
     shares its caption. The result is the found window's first child, Mono's "client window" =
     Control.Handle.
   - PostMessageW/A: an X ClientMessage with Mono's "_SWF_PostMessageAtom", format 32, data
     {hwnd,msg,wParam,lParam}; Mono's message loop dispatches it to the window's WndProc as a posted
     message. Only 32 bits of wParam/lParam travel.
   - SendMessageW/A: only WM_SETREDRAW is used; it is a no-op returning 0 (Mono ignores it as well).
   - ShowScrollBar: returns 0 (Mono draws its own scrollbars).
   - GetWindowLongW/A, SetWindowLongW/A: X windows have no Win32 styles; the values set are kept in a
     small per-hwnd table and read back. SetWindowPos returns 1 for an existing window. */
#include <X11/Xlib.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef intptr_t HWND;
#define WM_SETREDRAW 0x000B
static Display *dpy;
static Atom post_atom, net_wm_name, utf8_string;
static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int x_error;
static XErrorHandler old_handler;

static int on_error(Display *d, XErrorEvent *e) {   /* the handler is process-wide: pass on Mono's own errors */
    if (d != dpy) return old_handler ? old_handler(d, e) : 0;
    x_error = e->error_code;
    return 0;
}

/* lock, open our private connection, install a temporary error handler; 0 if no display */
static int begin(void) {
    pthread_mutex_lock(&mu);
    if (!dpy && (dpy = XOpenDisplay(NULL))) {
        post_atom = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
        net_wm_name = XInternAtom(dpy, "_NET_WM_NAME", False);
        utf8_string = XInternAtom(dpy, "UTF8_STRING", False);
    }
    if (!dpy) { pthread_mutex_unlock(&mu); return 0; }
    x_error = 0;
    old_handler = XSetErrorHandler(on_error);   /* a bad or vanished window must not end the process */
    return 1;
}
static int end(void) {                          /* returns 1 if no X error happened since begin() */
    XSync(dpy, False);
    XSetErrorHandler(old_handler);
    int ok = !x_error;
    pthread_mutex_unlock(&mu);
    return ok;
}

static char *utf16_to_utf8(const uint16_t *s) {
    size_t n = 0; if (!s) return NULL;
    while (s[n]) n++;
    char *o = malloc(n * 3 + 1), *p = o;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 63); *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
    }
    *p = 0;
    return o;
}

static int has_name(Window w, const char *name) {
    Atom type; int fmt; unsigned long n, after; unsigned char *p = NULL; int eq = 0;
    if (XGetWindowProperty(dpy, w, net_wm_name, 0, 1024, False, utf8_string, &type, &fmt, &n, &after, &p) == Success
        && p && type == utf8_string) {
        eq = strcmp((char *)p, name) == 0; XFree(p); return eq;
    }
    if (p) XFree(p);
    char *wm = NULL;
    if (XFetchName(dpy, w, &wm) && wm) { eq = strcmp(wm, name) == 0; XFree(wm); }
    return eq;
}
/* root's children and one level below (window-manager frames); XQueryTree lists bottom-to-top */
static Window find_top(Window w, const char *name, int depth, int oldest) {
    Window root, parent, *kids = NULL, hit = 0; unsigned n = 0;
    if (!XQueryTree(dpy, w, &root, &parent, &kids, &n)) return 0;
    for (unsigned k = 0; k < n && !hit; k++) { unsigned i = oldest ? k : n - 1 - k; if (has_name(kids[i], name)) hit = kids[i]; }
    for (unsigned k = 0; k < n && !hit && depth < 2; k++) hit = find_top(kids[oldest ? k : n - 1 - k], name, depth + 1, oldest);
    if (kids) XFree(kids);
    return hit;
}
static HWND find_window(const char *name, int oldest) {
    HWND h = 0;
    if (!name || !begin()) return 0;
    Window w = find_top(DefaultRootWindow(dpy), name, 1, oldest);
    if (w) {
        Window root, parent, *kids = NULL; unsigned n = 0;
        h = (HWND)w;
        if (XQueryTree(dpy, w, &root, &parent, &kids, &n) && n) h = (HWND)kids[0];   /* Mono's client window */
        if (kids) XFree(kids);
    }
    end();
    return h;
}
HWND FindWindowW(const uint16_t *cls, const uint16_t *name) {
    char *s = utf16_to_utf8(name ? name : cls); HWND h = find_window(s, !name); free(s); return h;
}
HWND FindWindowA(const char *cls, const char *name) { return find_window(name ? name : cls, !name); }   /* Mono: Ansi = UTF-8 */

int PostMessageW(HWND hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam) {
    if (!hwnd || !begin()) return 0;
    XEvent ev; memset(&ev, 0, sizeof ev);
    ev.xclient.type = ClientMessage; ev.xclient.window = (Window)hwnd;
    ev.xclient.message_type = post_atom; ev.xclient.format = 32;
    ev.xclient.data.l[0] = hwnd; ev.xclient.data.l[1] = msg;
    ev.xclient.data.l[2] = (long)wparam; ev.xclient.data.l[3] = lparam;
    int sent = XSendEvent(dpy, (Window)hwnd, False, NoEventMask, &ev) != 0;   /* no mask: to the window's owner */
    return end() && sent;
}
int PostMessageA(HWND h, uint32_t m, uintptr_t w, intptr_t l) { return PostMessageW(h, m, w, l); }

intptr_t SendMessageW(HWND hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam) {
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0;   /* WM_SETREDRAW (the only message sent): nothing to do, returns 0 like Windows */
}
intptr_t SendMessageA(HWND h, uint32_t m, uintptr_t w, intptr_t l) { return SendMessageW(h, m, w, l); }

int ShowScrollBar(HWND hwnd, int bar, int show) { (void)hwnd; (void)bar; (void)show; return 0; }

/* ---- window longs: per-(hwnd,index) table ---- */
#define NLONG 64
static struct { HWND h; int32_t index, value; } longs[NLONG];
static int nlongs, next_evict;

static int window_exists(HWND h) {   /* call between begin() and end() */
    XWindowAttributes a;
    return h && XGetWindowAttributes(dpy, (Window)h, &a) != 0;
}
static int find_long(HWND h, int32_t index) {
    for (int i = 0; i < nlongs; i++) if (longs[i].h == h && longs[i].index == index) return i;
    return -1;
}
intptr_t GetWindowLongW(HWND h, int32_t index) {
    int32_t v = 0;
    if (!h || !begin()) return 0;
    if (window_exists(h)) { int i = find_long(h, index); if (i >= 0) v = longs[i].value; }
    end();
    return v;
}
intptr_t SetWindowLongW(HWND h, int32_t index, int32_t value) {
    int32_t prev = 0;
    if (!h || !begin()) return 0;
    if (window_exists(h)) {
        int i = find_long(h, index);
        if (i < 0) {
            if (nlongs < NLONG) i = nlongs++;
            else { i = next_evict; next_evict = (next_evict + 1) % NLONG; }
            longs[i].h = h; longs[i].index = index; longs[i].value = 0;
        }
        prev = longs[i].value; longs[i].value = value;
    }
    end();
    return prev;
}
intptr_t GetWindowLongA(HWND h, int32_t index) { return GetWindowLongW(h, index); }
intptr_t SetWindowLongA(HWND h, int32_t index, int32_t value) { return SetWindowLongW(h, index, value); }

int SetWindowPos(HWND h, HWND after, int x, int y, int cx, int cy, uint32_t flags) {
    (void)after; (void)x; (void)y; (void)cx; (void)cy; (void)flags;
    if (!h || !begin()) return 0;
    int ok = window_exists(h);
    return end() && ok;
}
