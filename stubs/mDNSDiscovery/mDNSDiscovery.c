/* Stand-in for the native mDNS discovery library mDNSDiscovery.dll (MdnsScanner in ConnectCore):
   a network on which no phone advertises. Discovery starts and stops and never finds or loses a
   service, so the callbacks it is given are never called. */
#include <stdbool.h>

typedef void (*service_callback)(void *bytes, int length);

bool startDiscovery(const char *id, const char *serviceName, const char *serviceType)
{
    return true;
}

void stopDiscovery(const char *id)
{
}

void setServiceFoundCallback(service_callback callback)
{
}

void setServiceLostCallback(service_callback callback)
{
}
