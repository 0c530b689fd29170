/* Stand-in for the one call of Windows' user32.dll that the program makes: FindWindow(class,
 * title), the single-instance check of TContainer. It looks for an X window with that title
 * under the display's root and gives its id, or 0. The class name is not used. */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <string.h>

static Window find(Display *d, Window w, const char *title, int depth)
{
    char *name = NULL;
    Window root, parent, *kids = NULL, found = 0;
    unsigned int n, i;
    if (XFetchName(d, w, &name) && name) {
        int same = strcmp(name, title) == 0;
        XFree(name);
        if (same) return w;
    }
    if (depth > 3 || !XQueryTree(d, w, &root, &parent, &kids, &n)) return 0;
    for (i = 0; i < n && !found; i++) found = find(d, kids[i], title, depth + 1);
    if (kids) XFree(kids);
    return found;
}

int FindWindow(const char *className, const char *windowName)
{
    Display *d;
    Window w;
    if (!windowName || !(d = XOpenDisplay(NULL))) return 0;
    w = find(d, DefaultRootWindow(d), windowName, 0);
    XCloseDisplay(d);
    return (int)w;
}
