/*
 * Stand-in for Windows' IP Helper library (iphlpapi.dll) on Linux, built as libiphlpapi.so.
 *
 * It has only the three calls that Calvalin.MBM's statistics bytes thread makes
 * (002_Calvalin/src/Mbm/MbmThreadening/StatisticsBytesThread.cs): GetInterfaceInfo, GetIfEntry and
 * GetIpAddrTable. GetAdaptersAddresses is declared there but never called, so it is not here. The
 * answers come from Linux: if_nameindex for interfaces, /sys/class/net/<if>/statistics for the
 * byte counters, and getifaddrs for IPv4 addresses.
 *
 * The structures have the layouts that the C# declares. Strings are CharSet.Unicode, that is UTF-16.
 * The description of an interface is its Linux name (for example "lo" or "eth0"). Mono's
 * NetworkInterface.Description returns the same name, so one NdisDeviceList entry matches in both
 * places.
 */
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define NO_ERROR 0
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_DATA 232
#define ERROR_NOT_FOUND 1168

typedef uint16_t WCHAR;

typedef struct {
	uint32_t Index;
	WCHAR Name[128];
} IP_ADAPTER_INDEX_MAP;

typedef struct {
	uint32_t NumAdapters;
	IP_ADAPTER_INDEX_MAP Adapter[];
} IP_INTERFACE_INFO;

typedef struct {
	WCHAR Name[256];
	uint32_t Index, Type, Mtu, Speed, PhysAddrLen;
	uint8_t PhysAddr[8];
	uint32_t AdminStatus, OperStatus, LastChange;
	uint32_t InOctets, InUcastPkts, InNUcastPkts, InDiscards, InErrors, InUnknownProtos;
	uint32_t OutOctets, OutUcastPkts, OutNUcastPkts, OutDiscards, OutErrors, OutQLen;
	uint32_t DescrLen;
	uint8_t Descr[256];
} MIB_IFROW;

typedef struct {
	uint32_t Addr, Index, Mask, BCastAddr, ReasmSize;
	uint16_t Unused1, Type;
} MIB_IPADDRROW;

typedef struct {
	uint32_t NumEntries;
	MIB_IPADDRROW Table[];
} MIB_IPADDRTABLE;

_Static_assert(sizeof(IP_ADAPTER_INDEX_MAP) == 260, "IP_ADAPTER_INDEX_MAP layout");
_Static_assert(sizeof(MIB_IFROW) == 860, "MIB_IFROW layout");
_Static_assert(sizeof(MIB_IPADDRROW) == 24, "MIB_IPADDRROW layout");

/* The C# declares the size arguments as `ref long`, which is a 64-bit integer. */

int GetInterfaceInfo(IP_INTERFACE_INFO *info, int64_t *size)
{
	struct if_nameindex *list, *p;
	uint32_t n = 0;
	int64_t need;

	if (size == NULL)
		return ERROR_INVALID_PARAMETER;
	list = if_nameindex();
	if (list == NULL)
		return ERROR_NO_DATA;
	for (p = list; p->if_index != 0; p++)
		n++;
	need = sizeof(IP_INTERFACE_INFO) + (int64_t)n * sizeof(IP_ADAPTER_INDEX_MAP);
	if (info == NULL || *size < need) {
		*size = need;
		if_freenameindex(list);
		return ERROR_INSUFFICIENT_BUFFER;
	}
	memset(info, 0, *size);
	for (p = list; p->if_index != 0; p++) {
		IP_ADAPTER_INDEX_MAP *m = &info->Adapter[info->NumAdapters++];
		m->Index = p->if_index;
		for (int i = 0; p->if_name[i] != '\0' && i < 127; i++)
			m->Name[i] = (unsigned char)p->if_name[i];
	}
	if_freenameindex(list);
	return NO_ERROR;
}

static uint32_t read_counter(const char *ifname, const char *counter)
{
	char path[128];
	unsigned long long value = 0;
	FILE *f;

	snprintf(path, sizeof path, "/sys/class/net/%s/statistics/%s", ifname, counter);
	f = fopen(path, "r");
	if (f != NULL) {
		if (fscanf(f, "%llu", &value) != 1)
			value = 0;
		fclose(f);
	}
	return (uint32_t)value; /* MIB_IFROW counters are 32-bit and wrap, as on Windows. */
}

/* Fills only what the caller reads: Descr, DescrLen (counting the NUL), InOctets, OutOctets. */
int GetIfEntry(MIB_IFROW *row)
{
	char name[IF_NAMESIZE];
	uint32_t index;

	if (row == NULL)
		return ERROR_INVALID_PARAMETER;
	if (if_indextoname(row->Index, name) == NULL)
		return ERROR_NOT_FOUND;
	index = row->Index;
	memset(row, 0, sizeof *row);
	row->Index = index;
	row->DescrLen = strlen(name) + 1;
	memcpy(row->Descr, name, row->DescrLen);
	row->InOctets = read_counter(name, "rx_bytes");
	row->OutOctets = read_counter(name, "tx_bytes");
	return NO_ERROR;
}

/* One row per IPv4 address: Addr and Mask in network byte order, Index of its interface.
 * Rows come in getifaddrs order whatever `order` says; the only caller passes false. */
int GetIpAddrTable(MIB_IPADDRTABLE *table, int64_t *size, int order)
{
	struct ifaddrs *list, *a;
	uint32_t n = 0;
	int64_t need;

	(void)order;
	if (size == NULL)
		return ERROR_INVALID_PARAMETER;
	if (getifaddrs(&list) != 0)
		return ERROR_NO_DATA;
	for (a = list; a != NULL; a = a->ifa_next)
		if (a->ifa_addr != NULL && a->ifa_addr->sa_family == AF_INET)
			n++;
	need = sizeof(MIB_IPADDRTABLE) + (int64_t)n * sizeof(MIB_IPADDRROW);
	if (table == NULL || *size < need) {
		*size = need;
		freeifaddrs(list);
		return ERROR_INSUFFICIENT_BUFFER;
	}
	memset(table, 0, *size);
	for (a = list; a != NULL; a = a->ifa_next) {
		if (a->ifa_addr == NULL || a->ifa_addr->sa_family != AF_INET)
			continue;
		MIB_IPADDRROW *r = &table->Table[table->NumEntries++];
		r->Addr = ((struct sockaddr_in *)a->ifa_addr)->sin_addr.s_addr;
		if (a->ifa_netmask != NULL)
			r->Mask = ((struct sockaddr_in *)a->ifa_netmask)->sin_addr.s_addr;
		r->Index = if_nametoindex(a->ifa_name);
	}
	freeifaddrs(list);
	return NO_ERROR;
}
