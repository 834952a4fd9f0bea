/* Stand-in for the maker's native core.dll (mapped for Mono by the program's .config):
 * FindAppKey reads an application's uninstall command from Mono's registry store, and
 * GetFileNameHttp asks an http server for the name of the file a URL downloads.
 * Strings cross as UTF-16 (LPWStr); returned strings are malloc'ed, and Mono frees them. */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <netdb.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <unistd.h>

static char *from16(const uint16_t *s)
{
    size_t n = 0, i;
    char *r;
    while (s && s[n]) n++;
    r = malloc(n + 1);
    for (i = 0; i < n; i++) r[i] = s[i] < 128 ? (char)s[i] : '?';
    r[n] = 0;
    return r;
}

static uint16_t *to16(const char *s)
{
    size_t n = strlen(s), i;
    uint16_t *r = malloc((n + 1) * sizeof(uint16_t));
    for (i = 0; i <= n; i++) r[i] = (unsigned char)s[i];
    return r;
}

/* Appends the entry of dir whose name matches name, ignoring case; 0 when there is none. */
static int join_ci(char *path, size_t size, const char *name)
{
    DIR *d = opendir(path);
    struct dirent *e;
    int found = 0;
    if (!d) return 0;
    while ((e = readdir(d)) != NULL) {
        if (strcasecmp(e->d_name, name) == 0) {
            size_t l = strlen(path);
            snprintf(path + l, size - l, "/%s", e->d_name);
            found = 1;
            break;
        }
    }
    closedir(d);
    return found;
}

/* The text of <value name="name" ...>text</value> in a Mono values.xml, or NULL. */
static char *read_value(const char *file, const char *name)
{
    FILE *f = fopen(file, "r");
    char *buf, *p, key[300], *r = NULL;
    long n;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = calloc(n + 1, 1);
    fread(buf, 1, n, f);
    fclose(f);
    snprintf(key, sizeof key, "name=\"%s\"", name);
    p = strstr(buf, key);
    if (p && (p = strchr(p, '>')) != NULL) {
        char *end = strstr(++p, "</value>");
        if (end) {
            char *o;
            r = calloc(end - p + 1, 1);
            for (o = r; p < end; p++) {
                if (strncmp(p, "&quot;", 6) == 0) { *o++ = '"'; p += 5; }
                else if (strncmp(p, "&amp;", 5) == 0) { *o++ = '&'; p += 4; }
                else if (strncmp(p, "&lt;", 4) == 0) { *o++ = '<'; p += 3; }
                else if (strncmp(p, "&gt;", 4) == 0) { *o++ = '>'; p += 3; }
                else *o++ = *p;
            }
        }
    }
    free(buf);
    return r;
}

static char *find_in_store(const char *store, const char *appkey)
{
    static const char *keys[] = { "Software", "Microsoft", "Windows", "CurrentVersion", "Uninstall" };
    char path[4096];
    size_t i;
    snprintf(path, sizeof path, "%s", store);
    for (i = 0; i < sizeof keys / sizeof keys[0]; i++)
        if (!join_ci(path, sizeof path, keys[i])) return NULL;
    if (!join_ci(path, sizeof path, appkey)) return NULL;
    strncat(path, "/values.xml", sizeof path - strlen(path) - 1);
    return read_value(path, "UninstallString");
}

/* The uninstall command of the application registered under the Uninstall key AppKey, or NULL. */
uint16_t *FindAppKey(const uint16_t *AppKey, const uint16_t *Version, const uint16_t *Args)
{
    char store[4096], *key = from16(AppKey), *r = NULL;
    const char *home = getenv("HOME"), *machine = getenv("MONO_REGISTRY_PATH");
    uint16_t *w = NULL;
    (void)Version; (void)Args;
    if (home) {
        snprintf(store, sizeof store, "%s/.mono/registry/CurrentUser", home);
        r = find_in_store(store, key);
    }
    if (!r) {
        snprintf(store, sizeof store, "%s/LocalMachine", machine ? machine : "/etc/mono/registry");
        r = find_in_store(store, key);
    }
    if (r) { w = to16(r); free(r); }
    free(key);
    return w;
}

static char *last_segment(const char *url)
{
    const char *p = strrchr(url, '/');
    char *r = strdup(p ? p + 1 : url), *q = strpbrk(r, "?#");
    if (q) *q = 0;
    return r;
}

/* Sends HEAD for an http URL (following redirects) and returns the name the server gives the file:
 * the Content-Disposition filename, else the last segment of the final URL. NULL for other schemes
 * or when the server cannot be reached. */
uint16_t *GetFileNameHttp(const uint16_t *pcUrl)
{
    char *url = from16(pcUrl), *name = NULL;
    int hops;
    for (hops = 0; hops < 5 && url && strncasecmp(url, "http://", 7) == 0; hops++) {
        char host[256] = "", port[8] = "80", req[4096], resp[8192], *path, *colon, *h;
        struct addrinfo hints, *ai;
        int s, n, total = 0;
        const char *hp = url + 7;
        path = strchr(hp, '/');
        snprintf(host, sizeof host, "%.*s", (int)(path ? path - hp : (long)strlen(hp)), hp);
        if ((colon = strchr(host, ':')) != NULL) { snprintf(port, sizeof port, "%s", colon + 1); *colon = 0; }
        memset(&hints, 0, sizeof hints);
        hints.ai_socktype = SOCK_STREAM;
        if (getaddrinfo(host, port, &hints, &ai) != 0) break;
        s = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
        if (s < 0 || connect(s, ai->ai_addr, ai->ai_addrlen) != 0) { freeaddrinfo(ai); if (s >= 0) close(s); break; }
        freeaddrinfo(ai);
        snprintf(req, sizeof req, "HEAD %s HTTP/1.0\r\nHost: %s\r\n\r\n", path ? path : "/", host);
        send(s, req, strlen(req), 0);
        while (total < (int)sizeof resp - 1 && (n = recv(s, resp + total, sizeof resp - 1 - total, 0)) > 0) total += n;
        close(s);
        resp[total] = 0;
        if ((h = strcasestr(resp, "\nContent-Disposition:")) != NULL && (h = strcasestr(h, "filename=")) != NULL) {
            h += 9;
            if (*h == '"') h++;
            name = strndup(h, strcspn(h, "\"\r\n;"));
            break;
        }
        if ((h = strcasestr(resp, "\nLocation:")) != NULL) {
            h += 10;
            while (*h == ' ') h++;
            free(url);
            url = strndup(h, strcspn(h, "\r\n"));
            continue;
        }
        name = last_segment(url);
        break;
    }
    if (!name && url && hops > 0) name = last_segment(url);
    free(url);
    if (!name) return NULL;
    {
        uint16_t *w = to16(name);
        free(name);
        return w;
    }
}
