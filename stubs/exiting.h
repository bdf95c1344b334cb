/* Shared by the winmm and HidDevice stand-ins (not a stand-in itself).
   Their callbacks run on short-lived threads, because Mono's exit waits for every live thread that has
   run managed code (Windows does not wait for a DLL's timer or reader threads). A thread that first
   enters managed code while Mono is tearing itself down can crash it, so no callback is started once
   the runtime says it is shutting down. mono_runtime_is_shutting_down only reads a flag; outside Mono
   the symbol is absent and this always answers 0. */
#include <dlfcn.h>

static int runtime_exiting(void) {
    static int (*is_shutting_down)(void);
    static int looked;
    if (!looked) { is_shutting_down = (int (*)(void))dlsym(RTLD_DEFAULT, "mono_runtime_is_shutting_down"); looked = 1; }
    return is_shutting_down && is_shutting_down();
}
