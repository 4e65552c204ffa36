/* Stand-in for utilities.dll, the board library of the Windows CE handheld: its CAN bus
 * functions (called by CANCOM_wrapper) and its backlight PWM (called by CBacklightButton).
 * Built by stubs/Native.targets into libutilities.so beside the exe (Mono loads it for
 * DllImport("utilities.dll")). BOOL returns are 4-byte ints.
 *
 * No CAN board exists here. The library keeps the node table (IDs are one-hot masks
 * 1 << (id-1) for nodes 1..25, ports 1..8) and carries the bus over UDP on 127.0.0.1 to the
 * card stand-in: port P from the environment variable JALNONIA_CAN_PORT (read by CANStart,
 * default 47100); the library binds 127.0.0.1:P+1 and sends to 127.0.0.1:P. Every datagram is
 * one 12-byte frame [0]=0x02 [1]='D' [2]=node 1..25 [3..10]=ports 1..8 [11]=checksum making
 * the sum of all 12 bytes 0 mod 256. A thread started by CANStart receives frames into the
 * table and sends the frame of every node the caller has set data for (at most every 50 ms
 * per node).
 */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <arpa/inet.h>
#include <netinet/in.h>
#include <sys/socket.h>
#include <sys/time.h>

#define NODES 25
#define PORTS 8
#define FRAME 12
#define SEND_INTERVAL_MS 50

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_mutex_t startLock = PTHREAD_MUTEX_INITIALIZER;   /* CANStart / CANStop */
static unsigned char inData[NODES][PORTS];
static unsigned char newData[NODES][PORTS];   /* per port: changed since CANGetNewData read it */
static unsigned char outData[NODES][PORTS];
static int outPending[NODES];                 /* CANSetData called since the last frame sent */
static unsigned long long lastSent[NODES];
static unsigned long long lastSeen[NODES];
static int seen[NODES];
static unsigned int updatedIDs;               /* one-hot mask of nodes heard since CANGetUpdatedIDs */
static unsigned int dataInTimeout;            /* ms; 0 = incoming data never goes stale */
static unsigned int callerTimeout;
static unsigned int pwmPeriod[4], pwmDutyCycle[4];

static int sock = -1;
static volatile int running = 0;
static pthread_t busThread;
static struct sockaddr_in cardAddr;

static unsigned long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (unsigned long long)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

/* One-hot mask -> node index 0..24, or -1 unless exactly one bit of 1..25 is set. */
static int node_index(unsigned int mask)
{
    int i;
    for (i = 0; i < NODES; i++)
        if (mask == (1u << i)) return i;
    return -1;
}

static void receive_frame(const unsigned char *f)
{
    unsigned char sum = 0;
    int i, n;
    for (i = 0; i < FRAME; i++) sum += f[i];
    if (f[0] != 0x02 || f[1] != 'D' || sum != 0 || f[2] < 1 || f[2] > NODES) return;
    n = f[2] - 1;
    pthread_mutex_lock(&lock);
    for (i = 0; i < PORTS; i++)
    {
        if (inData[n][i] != f[3 + i]) newData[n][i] = 1;
        inData[n][i] = f[3 + i];
    }
    seen[n] = 1;
    lastSeen[n] = now_ms();
    updatedIDs |= 1u << n;
    pthread_mutex_unlock(&lock);
}

static void send_pending(void)
{
    unsigned char f[FRAME];
    unsigned long long t = now_ms();
    int n, i, due;
    for (n = 0; n < NODES; n++)
    {
        pthread_mutex_lock(&lock);
        due = outPending[n] && t - lastSent[n] >= SEND_INTERVAL_MS;
        if (due)
        {
            outPending[n] = 0;
            lastSent[n] = t;
            f[0] = 0x02; f[1] = 'D'; f[2] = (unsigned char)(n + 1);
            memcpy(f + 3, outData[n], PORTS);
            f[11] = 0;
            for (i = 0; i < FRAME - 1; i++) f[11] -= f[i];
        }
        pthread_mutex_unlock(&lock);
        if (due) sendto(sock, f, FRAME, 0, (struct sockaddr *)&cardAddr, sizeof cardAddr);
    }
}

static void *bus_thread(void *arg)
{
    unsigned char buf[64];
    ssize_t len;
    (void)arg;
    while (running)
    {
        len = recv(sock, buf, sizeof buf, 0);   /* returns after at most 20 ms (SO_RCVTIMEO) */
        if (len == FRAME) receive_frame(buf);
        send_pending();
    }
    return NULL;
}

int CANStart(unsigned int busIndex)
{
    struct sockaddr_in own;
    struct timeval tv = { 0, 20000 };
    const char *env = getenv("JALNONIA_CAN_PORT");
    int port = env ? atoi(env) : 47100;
    int ok = 0;
    (void)busIndex;
    pthread_mutex_lock(&startLock);
    if (running) { pthread_mutex_unlock(&startLock); return 1; }
    sock = socket(AF_INET, SOCK_DGRAM, 0);
    if (sock >= 0) ok = 1;
    memset(&own, 0, sizeof own);
    own.sin_family = AF_INET;
    own.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    own.sin_port = htons((unsigned short)(port + 1));
    cardAddr = own;
    cardAddr.sin_port = htons((unsigned short)port);
    if (ok) ok = setsockopt(sock, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv) == 0
                 && bind(sock, (struct sockaddr *)&own, sizeof own) == 0;
    running = ok;
    if (ok && pthread_create(&busThread, NULL, bus_thread, NULL) != 0) ok = running = 0;
    if (!ok && sock >= 0) { close(sock); sock = -1; }
    pthread_mutex_unlock(&startLock);
    return ok;
}

int CANStop(unsigned int busIndex)
{
    (void)busIndex;
    pthread_mutex_lock(&startLock);
    if (running)
    {
        running = 0;
        pthread_join(busThread, NULL);
        close(sock);
        sock = -1;
    }
    pthread_mutex_unlock(&startLock);
    return 1;
}

int CANGetData(unsigned int busIndex, unsigned int ID, unsigned char port, unsigned char *data)
{
    int n = node_index(ID), ok;
    (void)busIndex;
    if (n < 0 || port < 1 || port > PORTS || data == NULL) return 0;
    pthread_mutex_lock(&lock);
    /* With a data-in timeout set, values older than it are not handed out. */
    ok = !(dataInTimeout != 0 && (!seen[n] || now_ms() - lastSeen[n] > dataInTimeout));
    *data = ok ? inData[n][port - 1] : 0;
    pthread_mutex_unlock(&lock);
    return ok;
}

int CANSetData(unsigned int busIndex, unsigned int ID, unsigned char port, unsigned char data)
{
    int n = node_index(ID);
    (void)busIndex;
    if (n < 0 || port < 1 || port > PORTS) return 0;
    pthread_mutex_lock(&lock);
    outData[n][port - 1] = data;
    outPending[n] = 1;
    pthread_mutex_unlock(&lock);
    return 1;
}

void CANSetDatainTimeout(unsigned int busIndex, unsigned int timeout)
{
    (void)busIndex;
    pthread_mutex_lock(&lock);
    dataInTimeout = timeout;
    pthread_mutex_unlock(&lock);
}

void CANSetCallerTimeout(unsigned int busIndex, unsigned int timeout)
{
    (void)busIndex;
    pthread_mutex_lock(&lock);
    callerTimeout = timeout;
    pthread_mutex_unlock(&lock);
}

int CANGetUpdatedIDs(unsigned int busIndex, unsigned int *IDs)
{
    (void)busIndex;
    if (IDs == NULL) return 0;
    pthread_mutex_lock(&lock);
    *IDs = updatedIDs;
    updatedIDs = 0;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* Hands out one port value that changed since it was last handed out; FALSE if none. */
int CANGetNewData(unsigned int busIndex, unsigned int *ID, unsigned char *port, unsigned char *data)
{
    int n, p;
    (void)busIndex;
    if (ID == NULL || port == NULL || data == NULL) return 0;
    pthread_mutex_lock(&lock);
    for (n = 0; n < NODES; n++)
        for (p = 0; p < PORTS; p++)
            if (newData[n][p])
            {
                newData[n][p] = 0;
                *ID = 1u << n;
                *port = (unsigned char)(p + 1);
                *data = inData[n][p];
                pthread_mutex_unlock(&lock);
                return 1;
            }
    pthread_mutex_unlock(&lock);
    return 0;
}

/* Milliseconds since the node was last heard; a node never heard (or no node) is 0xFFFFFFFF. */
int CANTimeSinceUpdate(unsigned int busIndex, unsigned int ID, unsigned int *time)
{
    int n = node_index(ID);
    unsigned long long age;
    int heard;
    (void)busIndex;
    if (time == NULL) return 0;
    pthread_mutex_lock(&lock);
    heard = n >= 0 && seen[n];
    age = heard ? now_ms() - lastSeen[n] : 0xFFFFFFFFull;
    pthread_mutex_unlock(&lock);
    *time = age > 0xFFFFFFFFull ? 0xFFFFFFFFu : (unsigned int)age;
    return heard;
}

/* Backlight PWM: no backlight exists here, the library keeps the settings per index and
 * tells each duty cycle set on stderr. */
int PWMSetDutyCycle(unsigned int index, unsigned int *dutyCycle)
{
    if (index >= 4 || dutyCycle == NULL) return 0;
    pthread_mutex_lock(&lock);
    pwmDutyCycle[index] = *dutyCycle;
    fprintf(stderr, "utilities stand-in: PWM %u duty cycle %u of period %u\n", index, pwmDutyCycle[index], pwmPeriod[index]);
    pthread_mutex_unlock(&lock);
    return 1;
}

int PWMSetPeriod(unsigned int index, unsigned int *period)
{
    if (index >= 4 || period == NULL) return 0;
    pthread_mutex_lock(&lock);
    pwmPeriod[index] = *period;
    pthread_mutex_unlock(&lock);
    return 1;
}
