/*
 * Stand-in for Windows' user32 on Linux, so that CommLibrary's window messages run in the tests.
 * Only the entry points CommLibrary declares, under the names as declared, with UTF-16 strings:
 * a table of registered classes and of made windows, FindWindow by class name, SendMessage
 * calling the window's procedure at once, DefWindowProc returning 0. No message queue, no
 * threads of its own, nothing drawn. Built by tests/tests.csproj as user32.dll.so.
 */
#include <stddef.h>
#include <stdint.h>

typedef uint16_t wchar16;
typedef intptr_t (*WNDPROC)(void *hWnd, int msg, intptr_t wParam, intptr_t lParam);

typedef struct
{
    unsigned int style;
    WNDPROC proc;
    int clsExtra;
    int wndExtra;
    void *instance;
    void *icon;
    void *cursor;
    void *background;
    const wchar16 *menuName;
    const wchar16 *className;
} WNDCLASSW;

#define MAX_ENTRIES 64
#define MAX_NAME 256

static struct
{
    wchar16 name[MAX_NAME];
    WNDPROC proc;
} classes[MAX_ENTRIES];
static int classCount;

/* a window is the index of its class; its handle is its place in this table plus 1 */
static int windows[MAX_ENTRIES];
static int windowCount;

static int findClass(const wchar16 *name)
{
    for (int c = 0; c < classCount; c++)
    {
        int i = 0;
        while (i < MAX_NAME - 1 && name[i] != 0 && name[i] == classes[c].name[i])
            i++;
        if (name[i] == classes[c].name[i])
            return c;
    }
    return -1;
}

unsigned short RegisterClass(const WNDCLASSW *wc)
{
    if (classCount == MAX_ENTRIES || findClass(wc->className) >= 0)
        return 0;

    int i = 0;
    for (; i < MAX_NAME - 1 && wc->className[i] != 0; i++)
        classes[classCount].name[i] = wc->className[i];
    classes[classCount].name[i] = 0;
    classes[classCount].proc = wc->proc;
    return (unsigned short)(0xC000 + classCount++);
}

void *CreateWindowEx(int exStyle, const wchar16 *className, const wchar16 *title, int style,
                     int x, int y, int width, int height, void *parent, void *menu, void *instance, void *param)
{
    int c = findClass(className);
    if (c < 0 || windowCount == MAX_ENTRIES)
        return NULL;
    windows[windowCount++] = c;
    return (void *)(intptr_t)windowCount;
}

void *FindWindow(const wchar16 *className, const wchar16 *title)
{
    int c = findClass(className);
    for (int w = 0; c >= 0 && w < windowCount; w++)
    {
        if (windows[w] == c)
            return (void *)(intptr_t)(w + 1);
    }
    return NULL;
}

intptr_t SendMessage(void *hWnd, int msg, intptr_t wParam, intptr_t lParam)
{
    intptr_t w = (intptr_t)hWnd - 1;
    if (w < 0 || w >= windowCount)
        return 0;
    return classes[windows[w]].proc(hWnd, msg, wParam, lParam);
}

intptr_t DefWindowProc(void *hWnd, int msg, intptr_t wParam, intptr_t lParam)
{
    return 0;
}
