/*
 * Stand-in for infogl.dll, GLview's native Windows scanner of the OpenGL, Vulkan and DirectX drivers,
 * which is not to be had here. It scans and draws nothing: each entry that returns text gives the file
 * of its data folder that is named after the entry and its argument ("" where there is none). The data
 * folder is the one that INFOGL_DATA names, read at each call, else the sample folder "infogl" beside
 * this library. A rendering test run keeps its request, and its report lists the tests that it names,
 * unmeasured. Only the entries that GLview calls.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static __thread char *text;

static const char *serve(const char *format, ...)
{
    char name[512], path[4096], self[4096];
    const char *folder = getenv("INFOGL_DATA");
    va_list args;
    va_start(args, format);
    vsnprintf(name, sizeof name, format, args);
    va_end(args);
    if (folder == NULL)
    {
        Dl_info info;
        dladdr((void *)serve, &info);
        snprintf(self, sizeof self, "%s", info.dli_fname);
        folder = dirname(self);
        snprintf(path, sizeof path, "%s/infogl/%s", folder, name);
    }
    else
    {
        snprintf(path, sizeof path, "%s/%s", folder, name);
    }

    free(text);
    size_t size;
    FILE *out = open_memstream(&text, &size);
    FILE *in = fopen(path, "rb");
    if (in != NULL)
    {
        char buffer[4096];
        size_t n;
        while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
            fwrite(buffer, 1, n, out);
        fclose(in);
    }
    fclose(out);
    return text;
}

void oevClientInitializeStage1(void) {}
void oevClientInitializeStage2(void) {}
void oevClientInitializeStage3(void) {}
void oevClientInitializeStage4(void) {}
void oevClientLoadBinary(const char *path) {}

const char *oevClientGetMainTree(int i) { return serve("oevClientGetMainTree_%d.xml", i); }
const char *oevClientGetCapsAndExtTree(int i) { return serve("oevClientGetCapsAndExtTree_%d.xml", i); }
const char *oevClientGetMonitorList(void) { return serve("oevClientGetMonitorList.xml"); }
const char *oevClientGetDisplayModeList(const char *device) { return serve("oevClientGetDisplayModeList_%s.xml", device); }
const char *oevClientGetPixelFormats(int i) { return serve("oevClientGetPixelFormats_%d.xml", i); }
const char *oevGetRenderingTests(const char *api) { return serve("oevGetRenderingTests_%s.xml", api); }
const char *oevClientGetGLReport(int renderer) { return serve("oevClientGetGLReport_%d.txt", renderer); }
const char *oevClientGetVkReport(int renderer) { return serve("oevClientGetVkReport_%d.txt", renderer); }
const char *oevClientGetDXReport(int renderer) { return serve("oevClientGetDXReport_%d.txt", renderer); }
const char *oevClientGetDXVendorTree(void) { return serve("oevClientGetDXVendorTree.xml"); }

static char *request;

void oevRunRenderingTests(const char *szRequest)
{
    free(request);
    request = strdup(szRequest);
}

/* the text of the element <tag> of the last request, "" where there is none */
static void field(const char *tag, char *value, size_t size)
{
    char open[64];
    snprintf(open, sizeof open, "<%s>", tag);
    const char *start = request == NULL ? NULL : strstr(request, open);
    value[0] = 0;
    if (start != NULL)
    {
        start += strlen(open);
        snprintf(value, size, "%.*s", (int)strcspn(start, "<"), start);
    }
}

const char *oevClientGetReportTests(int renderer)
{
    char tests[4096], used[64], scene[64], width[64], height[64], duration[64], *next = NULL;
    field("test", tests, sizeof tests);
    field("renderer", used, sizeof used);
    field("scene", scene, sizeof scene);
    field("width", width, sizeof width);
    field("height", height, sizeof height);
    field("duration", duration, sizeof duration);

    free(text);
    size_t size;
    FILE *out = open_memstream(&text, &size);
    fputs("<tests>", out);
    for (char *name = strtok_r(tests, ";", &next); name != NULL; name = strtok_r(NULL, ";", &next))
        fprintf(out, "<test name=\"%s\" version=\"%s\" renderer=\"%s\" scene=\"%s\" display=\"%s x %s\" duration=\"%s\" result=\"not drawn\"/>",
                name, name, used, scene, width, height, duration);
    fputs("</tests>", out);
    fclose(out);
    return text;
}

static int save(const char *path, const char *report)
{
    FILE *f = fopen(path, "wb");
    if (f == NULL)
        return 0;
    fputs(report, f);
    fclose(f);
    return 1;
}

int oevSaveGLReport(const char *path, int slot) { return save(path, oevClientGetGLReport(slot)); }
int oevSaveVkReport(const char *path, int slot) { return save(path, oevClientGetVkReport(slot)); }

const char *gvGetVendorFromExtension(const char *extension)
{
    static __thread char vendor[64];
    const char *start = strchr(extension, '_');
    start = start == NULL ? extension + strlen(extension) : start + 1;
    size_t length = strcspn(start, "_");
    snprintf(vendor, sizeof vendor, "%.*s", (int)length, start);
    return vendor;
}

/* Img.IMG_* index of a vendor, by the start of its name or extension prefix; IMG_EMPTY for the others */
static int icon(const char *vendor)
{
    static const struct { const char *prefix; int image; } icons[] = {
        {"3DFX", 0}, {"APPLE", 1}, {"ATI", 2}, {"AMD", 46}, {"HP", 4}, {"IBM", 5}, {"INTEL", 6},
        {"NV", 9}, {"ARB", 10}, {"EXT", 10}, {"KHR", 10}, {"S3", 11}, {"SGI", 12}, {"SUN", 13},
    };
    for (size_t i = 0; i < sizeof icons / sizeof icons[0]; i++)
        if (strncasecmp(vendor, icons[i].prefix, strlen(icons[i].prefix)) == 0)
            return icons[i].image;
    return 47;
}

int gvGetVendorImageIcon(const char *vendor) { return icon(vendor); }
int gvGetExtImageIcon(const char *vendor) { return icon(vendor); }
