/*
 * Stand-in for the Windows API functions that VBAIndenter.dll calls, for Mono on Linux, where
 * user32, ole32 and oleaut32 do not exist. It is no Windows: it answers only these functions.
 * - Window functions are answered by the X server that Mono's windows live on (a Mono control's
 *   Handle is an X window id). Without a display, or for a bad handle, they fail as Windows'
 *   functions do for a bad handle.
 * - SendMessage with WM_COPYDATA stores the payload and dwData on the target window as the X
 *   properties WM_COPYDATA_DATA and WM_COPYDATA_DWDATA, where a receiver on that display reads
 *   them.
 * - MessageBoxTimeoutA writes its caption and text on one line of standard error and returns as a
 *   timed-out box does.
 * - RegisterActiveObject, CreateBindCtx and GetActiveObject keep a running object table for this
 *   process; it holds a reference to each registered object until it is revoked.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/Xatom.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { intptr_t dwData; int32_t cbData; void *lpData; } COPYDATASTRUCT;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

#define S_OK 0
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define MK_E_UNAVAILABLE ((HRESULT)0x800401E3)
#define WM_COPYDATA 0x004A
#define MB_TIMEDOUT 32000

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* ---- window functions, answered by the X server ---- */

static Display *dpy;
static int x_failed;

static int ignore_error(Display *d, XErrorEvent *e)
{
    (void)d; (void)e;
    x_failed = 1;
    return 0;
}

/* Opens the display once and catches X errors until x_end; NULL when there is no display. */
static Display *x_begin(int (**previous)(Display *, XErrorEvent *))
{
    pthread_mutex_lock(&lock);
    if (!dpy)
        dpy = XOpenDisplay(NULL);
    if (!dpy) {
        pthread_mutex_unlock(&lock);
        return NULL;
    }
    x_failed = 0;
    *previous = XSetErrorHandler(ignore_error);
    return dpy;
}

/* Returns whether every X call since x_begin succeeded. */
static int x_end(int (*previous)(Display *, XErrorEvent *))
{
    XSync(dpy, False);
    XSetErrorHandler(previous);
    int ok = !x_failed;
    pthread_mutex_unlock(&lock);
    return ok;
}

void *GetParent(void *hwnd)
{
    int (*previous)(Display *, XErrorEvent *);
    Display *d = x_begin(&previous);
    if (!d)
        return NULL;
    Window root = 0, parent = 0, *children = NULL;
    unsigned int count = 0;
    if (!hwnd || !XQueryTree(d, (Window)hwnd, &root, &parent, &children, &count))
        parent = 0;
    if (children)
        XFree(children);
    if (!x_end(previous) || parent == root)
        return NULL;
    return (void *)parent;
}

static int window_rect(void *hwnd, RECT *rect, int screen)
{
    int (*previous)(Display *, XErrorEvent *);
    Display *d = x_begin(&previous);
    if (!d)
        return 0;
    XWindowAttributes attributes;
    int x = 0, y = 0, ok = hwnd && XGetWindowAttributes(d, (Window)hwnd, &attributes);
    Window child;
    if (ok && screen)
        ok = XTranslateCoordinates(d, (Window)hwnd, attributes.root, 0, 0, &x, &y, &child);
    ok = x_end(previous) && ok;
    if (ok) {
        rect->left = x;
        rect->top = y;
        rect->right = x + attributes.width;
        rect->bottom = y + attributes.height;
    }
    return ok;
}

int GetClientRect(void *hwnd, RECT *rect)
{
    return window_rect(hwnd, rect, 0);
}

int GetWindowRect(void *hwnd, RECT *rect)
{
    return window_rect(hwnd, rect, 1);
}

int MoveWindow(void *hwnd, int x, int y, int width, int height, int repaint)
{
    (void)repaint;
    int (*previous)(Display *, XErrorEvent *);
    Display *d = x_begin(&previous);
    if (!d)
        return 0;
    if (hwnd && width > 0 && height > 0)
        XMoveResizeWindow(d, (Window)hwnd, x, y, (unsigned)width, (unsigned)height);
    else
        x_failed = 1;
    return x_end(previous);
}

/* The class is the window's WM_CLASS class name. */
int GetClassName(void *hwnd, char *buffer, int size)
{
    int (*previous)(Display *, XErrorEvent *);
    Display *d = x_begin(&previous);
    if (!d)
        return 0;
    XClassHint hint = { NULL, NULL };
    int length = 0;
    if (hwnd && size > 0 && XGetClassHint(d, (Window)hwnd, &hint) && hint.res_class) {
        strncpy(buffer, hint.res_class, (size_t)size - 1);
        buffer[size - 1] = 0;
        length = (int)strlen(buffer);
    }
    if (hint.res_name)
        XFree(hint.res_name);
    if (hint.res_class)
        XFree(hint.res_class);
    return x_end(previous) ? length : 0;
}

static Window find_window(Display *d, Window w, const char *class_name, const char *title)
{
    char *name = NULL;
    int match = XFetchName(d, w, &name) && name && (!title || strcmp(name, title) == 0);
    if (name)
        XFree(name);
    if (match && class_name) {
        XClassHint hint = { NULL, NULL };
        match = XGetClassHint(d, w, &hint) && hint.res_class && strcmp(hint.res_class, class_name) == 0;
        if (hint.res_name)
            XFree(hint.res_name);
        if (hint.res_class)
            XFree(hint.res_class);
    }
    if (match)
        return w;
    Window root, parent, *children = NULL, found = 0;
    unsigned int count = 0;
    if (XQueryTree(d, w, &root, &parent, &children, &count))
        for (unsigned int i = 0; i < count && !found; i++)
            found = find_window(d, children[i], class_name, title);
    if (children)
        XFree(children);
    return found;
}

/* Finds a window by its title (WM_NAME) and, when given, its class. */
void *FindWindow(const char *class_name, const char *title)
{
    int (*previous)(Display *, XErrorEvent *);
    Display *d = x_begin(&previous);
    if (!d)
        return NULL;
    Window found = (class_name || title) ? find_window(d, DefaultRootWindow(d), class_name, title) : 0;
    return x_end(previous) ? (void *)found : NULL;
}

intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, void *lparam)
{
    (void)wparam;
    if (msg != WM_COPYDATA || !lparam)
        return 0;
    COPYDATASTRUCT *data = lparam;
    int (*previous)(Display *, XErrorEvent *);
    Display *d = x_begin(&previous);
    if (!d)
        return 0;
    long dwData = (long)data->dwData;
    XChangeProperty(d, (Window)hwnd, XInternAtom(d, "WM_COPYDATA_DATA", False), XA_STRING, 8,
                    PropModeReplace, data->lpData, data->cbData);
    XChangeProperty(d, (Window)hwnd, XInternAtom(d, "WM_COPYDATA_DWDATA", False), XA_INTEGER, 32,
                    PropModeReplace, (unsigned char *)&dwData, 1);
    return x_end(previous);
}

int MessageBoxTimeoutA(void *hwnd, const char *text, const char *caption, int type, int language, int milliseconds)
{
    (void)hwnd; (void)type; (void)language; (void)milliseconds;
    fprintf(stderr, "%s %s\n", caption ? caption : "", text ? text : "");
    fflush(stderr);
    return MB_TIMEDOUT;
}

/* ---- the running object table ---- */

typedef struct IUnknown IUnknown;
typedef struct {
    HRESULT (*QueryInterface)(IUnknown *self, const GUID *iid, void **object);
    uint32_t (*AddRef)(IUnknown *self);
    uint32_t (*Release)(IUnknown *self);
} IUnknownVtbl;
struct IUnknown { const IUnknownVtbl *vtbl; };

typedef struct Entry { struct Entry *next; GUID clsid; IUnknown *object; uint32_t cookie; } Entry;
static Entry *table;
static uint32_t next_cookie = 1;

HRESULT RegisterActiveObject(IUnknown *object, const GUID *clsid, uint32_t flags, uint32_t *cookie)
{
    (void)flags;
    if (!object || !clsid || !cookie)
        return E_INVALIDARG;
    Entry *entry = calloc(1, sizeof *entry);
    object->vtbl->AddRef(object);
    pthread_mutex_lock(&lock);
    entry->clsid = *clsid;
    entry->object = object;
    entry->cookie = next_cookie++;
    entry->next = table;
    table = entry;
    *cookie = entry->cookie;
    pthread_mutex_unlock(&lock);
    return S_OK;
}

HRESULT GetActiveObject(const GUID *clsid, void *reserved, IUnknown **object)
{
    (void)reserved;
    pthread_mutex_lock(&lock);
    Entry *entry = table;
    while (entry && memcmp(&entry->clsid, clsid, sizeof *clsid) != 0)
        entry = entry->next;
    *object = entry ? entry->object : NULL;
    if (entry)
        entry->object->vtbl->AddRef(entry->object);
    pthread_mutex_unlock(&lock);
    return entry ? S_OK : MK_E_UNAVAILABLE;
}

/* One static object serves as both the bind context and the table it hands out: it answers
   IBindCtx::GetRunningObjectTable (slot 8) and IRunningObjectTable::Revoke (slot 4). */
typedef void (*Slot)(void);
static HRESULT not_implemented_call(void) { return E_NOTIMPL; }
#define not_implemented ((Slot)(void *)not_implemented_call)
static void *context;

static HRESULT query_interface(void *self, const GUID *iid, void **object)
{
    (void)iid;
    *object = self;
    return S_OK;
}

static uint32_t add_ref(void *self) { (void)self; return 1; }

static HRESULT revoke(void *self, uint32_t cookie)
{
    (void)self;
    pthread_mutex_lock(&lock);
    Entry **link = &table;
    while (*link && (*link)->cookie != cookie)
        link = &(*link)->next;
    Entry *entry = *link;
    if (entry)
        *link = entry->next;
    pthread_mutex_unlock(&lock);
    if (!entry)
        return E_INVALIDARG;
    entry->object->vtbl->Release(entry->object);
    free(entry);
    return S_OK;
}

static HRESULT get_running_object_table(void *self, void **table_object)
{
    (void)self;
    *table_object = &context;
    return S_OK;
}

static Slot vtable[13] = {
    (Slot)(void *)query_interface, (Slot)(void *)add_ref, (Slot)(void *)add_ref,
    not_implemented, (Slot)(void *)revoke, not_implemented, not_implemented,
    not_implemented, (Slot)(void *)get_running_object_table, not_implemented,
    not_implemented, not_implemented, not_implemented,
};
static void *context = vtable;

HRESULT CreateBindCtx(uint32_t reserved, void **bind_context)
{
    (void)reserved;
    *bind_context = &context;
    return S_OK;
}
