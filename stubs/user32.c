/*
 * Stand-in for Windows' user32.dll: the four calls that CustomWindow.cs makes.
 * A window is a Unix stream socket named after its class in the temp folder. Each
 * connection's bytes, read to the end, reach the class's window procedure as
 * WM_COPYDATA, as osu!'s now-playing text does on Windows (see stubs/osu).
 * Built into libuser32.so; Mono finds it through LD_LIBRARY_PATH.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

#define WM_COPYDATA 0x004A
#define ERROR_CLASS_ALREADY_EXISTS 1410
#define ERROR_CANNOT_FIND_WND_CLASS 1407
#define MAX_CLASSES 8

typedef intptr_t (*WNDPROC)(void *hwnd, uint32_t msg, intptr_t wParam, intptr_t lParam);

typedef struct
{
    uint32_t style;
    WNDPROC lpfnWndProc;
    int32_t cbClsExtra;
    int32_t cbWndExtra;
    void *hInstance;
    void *hIcon;
    void *hCursor;
    void *hbrBackground;
    const uint16_t *lpszMenuName;
    const uint16_t *lpszClassName;
} WNDCLASSW;

typedef struct
{
    uintptr_t dwData;
    int32_t cbData;
    void *lpData;
} COPYDATASTRUCT;

typedef struct
{
    int fd;
    WNDPROC proc;
    struct sockaddr_un addr;
} WINDOW;

static struct
{
    char name[64];
    WNDPROC proc;
} classes[MAX_CLASSES];
static int class_count;

/* Narrows the class name into name (osu!'s is plain ASCII), for the socket's path,
   and returns the window procedure of the class of that name, or NULL. */
static WNDPROC find_class(const uint16_t *class_name, char name[64])
{
    size_t n = 0;
    for (; *class_name && n + 1 < 64; class_name++)
        name[n++] = *class_name < 0x80 ? (char)*class_name : '_';
    name[n] = '\0';
    for (int i = 0; i < class_count; i++)
        if (strcmp(classes[i].name, name) == 0)
            return classes[i].proc;
    return NULL;
}

uint16_t RegisterClassW(const WNDCLASSW *wc)
{
    char name[64];
    if (find_class(wc->lpszClassName, name) != NULL)
    {
        errno = ERROR_CLASS_ALREADY_EXISTS;
        return 0;
    }
    if (class_count == MAX_CLASSES)
    {
        errno = ENOMEM;
        return 0;
    }
    strcpy(classes[class_count].name, name);
    classes[class_count].proc = wc->lpfnWndProc;
    return (uint16_t)++class_count;
}

/* Hands each connection's bytes to the window procedure as WM_COPYDATA. */
static void *serve(void *arg)
{
    WINDOW *w = arg;
    int client;
    while ((client = accept(w->fd, NULL, NULL)) >= 0)
    {
        size_t size = 0, cap = 1024;
        char *data = malloc(cap);
        ssize_t got;
        while ((got = read(client, data + size, cap - size)) > 0)
            if ((size += got) == cap)
                data = realloc(data, cap *= 2);
        close(client);
        COPYDATASTRUCT cds = { 0, (int32_t)size, data };
        w->proc(w, WM_COPYDATA, 0, (intptr_t)&cds);
        free(data);
    }
    close(w->fd);
    free(w);
    return NULL;
}

void *CreateWindowExW(uint32_t exStyle, const uint16_t *className, const uint16_t *windowName,
    uint32_t style, int32_t x, int32_t y, int32_t width, int32_t height,
    void *parent, void *menu, void *instance, void *param)
{
    char name[64];
    WNDPROC proc = find_class(className, name);
    if (proc == NULL)
    {
        errno = ERROR_CANNOT_FIND_WND_CLASS;
        return NULL;
    }
    const char *tmp = getenv("TMPDIR");
    WINDOW *w = calloc(1, sizeof *w);
    w->proc = proc;
    w->addr.sun_family = AF_UNIX;
    snprintf(w->addr.sun_path, sizeof w->addr.sun_path, "%s/%s", tmp && *tmp ? tmp : "/tmp", name);
    unlink(w->addr.sun_path);
    pthread_t thread;
    if ((w->fd = socket(AF_UNIX, SOCK_STREAM, 0)) < 0
        || bind(w->fd, (struct sockaddr *)&w->addr, sizeof w->addr) < 0
        || listen(w->fd, 16) < 0
        || pthread_create(&thread, NULL, serve, w) != 0)
    {
        if (w->fd >= 0)
            close(w->fd);
        free(w);
        return NULL;
    }
    pthread_detach(thread);
    return w;
}

intptr_t DefWindowProcW(void *hwnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

/* Ends the window: its thread stops accepting, and its socket is removed. */
int DestroyWindow(void *hwnd)
{
    WINDOW *w = hwnd;
    if (w == NULL)
        return 0;
    unlink(w->addr.sun_path);
    shutdown(w->fd, SHUT_RDWR);
    return 1;
}
