/* Stand-in for the Windows calls that 024 SybeNix's EUrlApi imports: the HTTP Server API's URL
   reservations (httpapi.dll, the store netsh http show/add/delete urlacl work on) and the local
   security authority's account look-up (advapi32.dll LsaOpenPolicy, LsaLookupNames2, ...),
   mapped in by Mono's dllmap in 024's App.config (SybeNix.exe.config).
   Build: cc -shared -fPIC -o libhttpapi.so httpapi.c
   Reservations are kept in the file named by URLACL_FILE, one a line: URL, tab, access string (SDDL).
   Accounts are read from the file named by LSA_ACCOUNTS_FILE, one a line: name, tab, SID (S-1-...).
   Strings come as UTF-16 (LPWStr) and are kept as UTF-8. Only HttpServiceConfigQueryNext is served. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define LINE 8192
typedef unsigned short wchar;
typedef struct { wchar *pUrlPrefix; wchar *pStringSecurityDescriptor; } URLACL_SET;
typedef struct { int QueryDesc; wchar *pUrlPrefix; unsigned dwToken; } URLACL_QUERY;
typedef struct { unsigned short Major, Minor; } HTTPAPI_VERSION;
typedef struct { unsigned short Length, MaximumLength; wchar *Buffer; } LSA_UNICODE_STRING;
typedef struct { int Use; void *Sid; int DomainIndex; unsigned Flags; } LSA_TRANSLATED_SID2;
typedef struct { unsigned Entries; void *Domains; } LSA_REFERENCED_DOMAIN_LIST;

/* UTF-16 to UTF-8 (a surrogate pair is kept as two three-byte units, widen undoes it) */
static char *narrow(const wchar *w, char *s)
{
    char *p = s;
    for (; *w; w++)
        if (*w < 0x80) *p++ = *w;
        else if (*w < 0x800) { *p++ = 0xC0 | *w >> 6; *p++ = 0x80 | (*w & 0x3F); }
        else { *p++ = 0xE0 | *w >> 12; *p++ = 0x80 | (*w >> 6 & 0x3F); *p++ = 0x80 | (*w & 0x3F); }
    *p = 0;
    return s;
}

/* UTF-8 to UTF-16 into w (none: only counted); gives the units written, the ending zero counted */
static int widen(const char *s, wchar *w)
{
    const unsigned char *p = (const unsigned char *)s;
    int n = 0;
    for (;; n++) {
        unsigned c = *p++;
        if (c >= 0xE0) { c = (c & 0x0F) << 12 | (p[0] & 0x3F) << 6 | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0) c = (c & 0x1F) << 6 | (*p++ & 0x3F);
        if (w) w[n] = c;
        if (!c) return n + 1;
    }
}

/* the store's line of url, or its line number index when url is none; split at its tab */
static char *find(const char *url, unsigned index, char *line)
{
    FILE *f = fopen(getenv("URLACL_FILE"), "r");
    char *found = 0;
    while (f && !found && fgets(line, LINE, f)) {
        line[strcspn(line, "\r\n")] = 0;
        char *tab = strchr(line, '\t');
        if (!tab) continue;
        *tab = 0;
        if (url ? !strcmp(line, url) : index-- == 0) found = tab + 1;
    }
    if (f) fclose(f);
    return found;
}

unsigned HttpInitialize(HTTPAPI_VERSION version, unsigned flags, void *reserved) { return 0; }

unsigned HttpTerminate(unsigned flags, void *reserved) { return 0; }

/* reservation number dwToken: ERROR_INSUFFICIENT_BUFFER (122) with the size when output is short,
   ERROR_NO_MORE_ITEMS (259) past the last */
unsigned HttpQueryServiceConfiguration(void *service, int configId, URLACL_QUERY *query, int inputLength,
    void *output, int outputLength, int *returnLength, void *overlapped)
{
    char line[LINE], *sddl = find(0, query->dwToken, line);
    if (!sddl) return 259;
    int urlLength = widen(line, 0);
    *returnLength = sizeof(URLACL_SET) + 2 * (urlLength + widen(sddl, 0));
    if (!output || outputLength < *returnLength) return 122;
    URLACL_SET *set = output;
    set->pUrlPrefix = (wchar *)(set + 1);
    set->pStringSecurityDescriptor = set->pUrlPrefix + urlLength;
    widen(line, set->pUrlPrefix);
    widen(sddl, set->pStringSecurityDescriptor);
    return 0;
}

/* adds a reservation; ERROR_ALREADY_EXISTS (183) for a URL the store holds */
unsigned HttpSetServiceConfiguration(void *service, int configId, URLACL_SET *set, int length, void *overlapped)
{
    char url[LINE], sddl[LINE], line[LINE];
    if (find(narrow(set->pUrlPrefix, url), 0, line)) return 183;
    FILE *f = fopen(getenv("URLACL_FILE"), "a");
    if (!f) return 5;
    fprintf(f, "%s\t%s\n", url, narrow(set->pStringSecurityDescriptor, sddl));
    fclose(f);
    return 0;
}

/* removes a reservation; ERROR_FILE_NOT_FOUND (2) for a URL the store does not hold */
unsigned HttpDeleteServiceConfiguration(void *service, int configId, URLACL_SET *set, int length, void *overlapped)
{
    char url[LINE], line[LINE], path[LINE];
    if (!find(narrow(set->pUrlPrefix, url), 0, line)) return 2;
    FILE *in = fopen(getenv("URLACL_FILE"), "r"), *out = fopen(strcat(strcpy(path, getenv("URLACL_FILE")), ".new"), "w");
    while (fgets(line, LINE, in))
        if (strncmp(line, url, strlen(url)) || line[strlen(url)] != '\t') fputs(line, out);
    fclose(in);
    fclose(out);
    return rename(path, getenv("URLACL_FILE")) ? 5 : 0;
}

/* the policy handle is the open accounts file; STATUS_OBJECT_NAME_NOT_FOUND without one */
unsigned LsaOpenPolicy(void *systemName, void *objectAttributes, unsigned access, void **policy)
{
    *policy = fopen(getenv("LSA_ACCOUNTS_FILE"), "r");
    return *policy ? 0 : 0xC0000034;
}

/* each name's SID from the accounts file (names compared without case); STATUS_NONE_MAPPED
   (0xC0000073) when a name is not known (024 asks for one name a call) */
unsigned LsaLookupNames2(void *policy, unsigned flags, unsigned count, LSA_UNICODE_STRING *names,
    LSA_REFERENCED_DOMAIN_LIST **domains, LSA_TRANSLATED_SID2 **sids)
{
    char name[LINE], line[LINE];
    unsigned mapped = 0;
    *domains = calloc(1, sizeof(LSA_REFERENCED_DOMAIN_LIST));
    *sids = calloc(count, sizeof(LSA_TRANSLATED_SID2) + 68);
    unsigned char *sid = (unsigned char *)(*sids + count);
    for (unsigned i = 0; i < count; i++, sid += 68) {
        (*sids)[i] = (LSA_TRANSLATED_SID2){ 8, 0, -1, 0 };
        narrow(names[i].Buffer, name);
        rewind(policy);
        while (fgets(line, LINE, policy)) {
            char *tab = strchr(line, '\t'), *p;
            if (!tab || (*tab = 0, strcasecmp(line, name))) continue;
            /* S-R-A-S1-S2...: revision, count, authority (6 bytes, big-endian), sub-authorities */
            sid[0] = strtoul(tab + 3, &p, 10);
            unsigned long long authority = strtoull(p + 1, &p, 10);
            for (int b = 0; b < 6; b++) sid[2 + b] = authority >> 8 * (5 - b);
            for (sid[1] = 0; *p == '-'; sid[1]++) ((unsigned *)(sid + 8))[sid[1]] = strtoul(p + 1, &p, 10);
            (*sids)[i] = (LSA_TRANSLATED_SID2){ 1, sid, -1, 0 };
            mapped++;
            break;
        }
    }
    return mapped == count ? 0 : 0xC0000073;
}

/* the Windows errors of the statuses above; ERROR_MR_MID_NOT_FOUND (317) for others */
int LsaNtStatusToWinError(unsigned status)
{
    return status == 0 ? 0 : status == 0xC0000073 ? 1332 : status == 0xC0000034 ? 2 : 317;
}

unsigned LsaClose(void *policy) { fclose(policy); return 0; }

unsigned LsaFreeMemory(void *buffer) { free(buffer); return 0; }
