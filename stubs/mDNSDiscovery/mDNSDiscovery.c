/* Stand-in for the native mDNS discovery library mDNSDiscovery.dll (MdnsScanner in ConnectCore):
   a network on which no phone advertises. Discovery starts and stops per id and never finds or
   loses a service, so the callbacks it keeps are never called. */
#include <stdbool.h>
#include <string.h>

typedef void (*service_callback)(void *bytes, int length);

static service_callback found_callback;
static service_callback lost_callback;
static char discovering[64];

bool startDiscovery(const char *id, const char *serviceName, const char *serviceType)
{
    strncpy(discovering, id, sizeof discovering - 1);
    return true;
}

void stopDiscovery(const char *id)
{
    if (strcmp(discovering, id) == 0)
        discovering[0] = '\0';
}

void setServiceFoundCallback(service_callback callback)
{
    found_callback = callback;
}

void setServiceLostCallback(service_callback callback)
{
    lost_callback = callback;
}
