/* Stand-in for explorer.exe, the Windows shell the frame's logo starts with the vendor's web address
   (Process.Start("explorer.exe", url)) so that the browser opens it. No browser here: it appends one
   line "explorer <arguments>" to the file named by EXPLORER_LOG (standard output when unset) and
   exits. Built into the run folder, where Process.Start finds it on PATH (see README). */
#include <stdio.h>
#include <stdlib.h>

int main(int argc, char **argv) {
    const char *path = getenv("EXPLORER_LOG");
    FILE *out = path ? fopen(path, "a") : stdout;
    if (!out) return 1;
    fputs("explorer", out);
    for (int i = 1; i < argc; i++) fprintf(out, " %s", argv[i]);
    fputc('\n', out);
    return fclose(out) != 0;
}
