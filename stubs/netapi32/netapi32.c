/* Stands in for Windows' netapi32.dll, whose server browsing this machine lacks. Mono loads it as
   libnetapi32.so for the processor's DllImport("netapi32.dll"). NetServerEnum answers from this
   machine alone: its own host name, for the types it has, in its own domain. Strings are UTF-16,
   as Mono marshals them for CharSet.Unicode. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <unistd.h>

#define NERR_Success 0
#define ERROR_NO_BROWSER_SERVERS_FOUND 6118
#define SV_TYPE_WORKSTATION 0x00000001
#define SV_TYPE_SERVER 0x00000002
#define PLATFORM_ID_NT 500

typedef struct
{
    uint32_t sv100_platform_id;
    uint16_t *sv100_name;
} SERVER_INFO_100;

/* An empty domain is this machine's own; another must match its domain name. */
static int own_domain(const uint16_t *domain)
{
    char own[256] = "";
    size_t i;
    if (domain == NULL || domain[0] == 0)
        return 1;
    getdomainname(own, sizeof own - 1);
    for (i = 0; own[i] != 0 && domain[i] != 0; i++)
        if (domain[i] > 127 || tolower(domain[i]) != tolower((unsigned char)own[i]))
            return 0;
    return own[i] == 0 && domain[i] == 0;
}

uint32_t NetServerEnum(const uint16_t *servername, uint32_t level, uint8_t **bufptr, uint32_t prefmaxlen,
                       uint32_t *entriesread, uint32_t *totalentries, uint32_t servertype,
                       const uint16_t *domain, uint32_t *resume_handle)
{
    char host[256] = "";
    size_t length, i;
    SERVER_INFO_100 *info;

    *bufptr = NULL;
    *entriesread = *totalentries = 0;
    if (!own_domain(domain))
        return ERROR_NO_BROWSER_SERVERS_FOUND;
    if ((servertype & (SV_TYPE_WORKSTATION | SV_TYPE_SERVER)) == 0)
        return NERR_Success;

    gethostname(host, sizeof host - 1);
    length = strlen(host);
    /* One block, freed by NetApiBufferFree: the entry, then its name. */
    info = malloc(sizeof *info + (length + 1) * sizeof(uint16_t));
    info->sv100_platform_id = PLATFORM_ID_NT;
    info->sv100_name = (uint16_t *)(info + 1);
    for (i = 0; i <= length; i++)
        info->sv100_name[i] = (unsigned char)host[i];

    *bufptr = (uint8_t *)info;
    *entriesread = *totalentries = 1;
    return NERR_Success;
}

uint32_t NetApiBufferFree(void *buffer)
{
    free(buffer);
    return NERR_Success;
}
