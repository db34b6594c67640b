/* Stand-in for the robot's native bridge library: exports the 8 functions the app imports from
 * "unitybridge" and hands every call to the managed robot stand-in (stubs/Robot, RobotStandIn.Robot),
 * which attaches itself with RobotStandInAttach. Events back to the app go through the callbacks the
 * app registered with UnitySetEventCallback; that table lives here, so it survives the order in which
 * the app and the robot attach. No network, no threads.
 *
 * Event number: (type << 32) | subtype. The app registers one callback per type with subtype 0; an
 * event is delivered to the callback registered for its exact number, else to the one for its type.
 */
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <pthread.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_CALLBACKS 256

/* Types whose UnitySendEvent info is not the app's shared read buffer (they may carry a struct). */
#define EVENT_TYPE_SET_VALUE 0u
#define EVENT_TYPE_PERFORM_ACTION 3u

typedef void (*UnityEventCallbackFunc)(uint64_t e, void* data, int length, uint64_t tag);

/* The managed robot's entry points, in this order (RobotStandIn.Shim.Calls mirrors it). */
typedef struct RobotStandInCalls
{
    void (*create)(const char* name, int debuggable);
    void (*destroy)(void);
    int (*initialize)(void);
    void (*uninitialize)(void);
    void (*send_event)(uint64_t e, void* info, uint64_t tag);
    void (*send_string)(uint64_t e, const char* info, uint64_t tag);
    void (*send_number)(uint64_t e, uint64_t info, uint64_t tag);
    /* Told of each callback the app registers (NULL = removed), so the managed side can keep the
     * app's delegate alive for as long as this table points at it. */
    void (*set_callback)(uint64_t e, UnityEventCallbackFunc callback);
} RobotStandInCalls;

typedef void (*RobotStandInEmitFunc)(uint64_t e, void* data, int length, uint64_t tag);

typedef struct CallbackEntry
{
    uint64_t event;
    UnityEventCallbackFunc callback;
} CallbackEntry;

static pthread_mutex_t sLock = PTHREAD_MUTEX_INITIALIZER;
static RobotStandInCalls sRobot;
static bool sAttached = false;
static bool sWarnedDetached = false;
static CallbackEntry sCallbacks[MAX_CALLBACKS];
static int sCallbackCount = 0;

static bool GetRobot(RobotStandInCalls* out)
{
    pthread_mutex_lock(&sLock);
    bool attached = sAttached;
    if (attached)
    {
        *out = sRobot;
    }
    else if (!sWarnedDetached)
    {
        sWarnedDetached = true;
        fprintf(stderr, "robot: no robot attached to the bridge (call RobotStandIn.Robot.Attach()); calls are dropped\n");
    }
    pthread_mutex_unlock(&sLock);
    return attached;
}

static UnityEventCallbackFunc FindCallback(uint64_t e)
{
    UnityEventCallbackFunc byType = NULL;
    uint64_t typeOnly = e & 0xFFFFFFFF00000000ull;
    pthread_mutex_lock(&sLock);
    for (int i = 0; i < sCallbackCount; i++)
    {
        if (sCallbacks[i].event == e)
        {
            UnityEventCallbackFunc exact = sCallbacks[i].callback;
            pthread_mutex_unlock(&sLock);
            return exact;
        }
        if (sCallbacks[i].event == typeOnly)
        {
            byType = sCallbacks[i].callback;
        }
    }
    pthread_mutex_unlock(&sLock);
    return byType;
}

/* Handed to the managed robot by RobotStandInAttach: delivers one event to the app. The callback is
 * called outside the lock, so the app may call back into the bridge from it. */
static void Emit(uint64_t e, void* data, int length, uint64_t tag)
{
    UnityEventCallbackFunc callback = FindCallback(e);
    if (callback != NULL)
    {
        callback(e, data, length, tag);
    }
}

/* The one extra export: the managed robot attaches itself (calls != NULL) or detaches (NULL), and
 * gets back the function that delivers events to the app. */
EXPORT RobotStandInEmitFunc RobotStandInAttach(const RobotStandInCalls* calls)
{
    CallbackEntry registered[MAX_CALLBACKS];
    int count = 0;
    pthread_mutex_lock(&sLock);
    if (calls != NULL)
    {
        sRobot = *calls;
        sAttached = true;
        sWarnedDetached = false;
        count = sCallbackCount;
        memcpy(registered, sCallbacks, sizeof(CallbackEntry) * (size_t)count);
    }
    else
    {
        memset(&sRobot, 0, sizeof(sRobot));
        sAttached = false;
    }
    pthread_mutex_unlock(&sLock);
    /* Callbacks the app registered before the robot attached. */
    if (calls != NULL && calls->set_callback != NULL)
    {
        for (int i = 0; i < count; i++)
        {
            calls->set_callback(registered[i].event, registered[i].callback);
        }
    }
    return Emit;
}

EXPORT void CreateUnityBridge(const char* name, bool debugable)
{
    RobotStandInCalls robot;
    if (GetRobot(&robot) && robot.create != NULL)
    {
        robot.create(name, debugable ? 1 : 0);
    }
}

EXPORT void DestroyUnityBridge(void)
{
    RobotStandInCalls robot;
    if (GetRobot(&robot) && robot.destroy != NULL)
    {
        robot.destroy();
    }
}

EXPORT bool UnityBridgeInitialize(void)
{
    RobotStandInCalls robot;
    if (GetRobot(&robot) && robot.initialize != NULL)
    {
        return robot.initialize() != 0;
    }
    return false;
}

/* The name is spelled as the app imports it. */
EXPORT void UnityBridgeUninitialze(void)
{
    RobotStandInCalls robot;
    if (GetRobot(&robot) && robot.uninitialize != NULL)
    {
        robot.uninitialize();
    }
}

EXPORT void UnitySetEventCallback(uint64_t e, UnityEventCallbackFunc callback)
{
    pthread_mutex_lock(&sLock);
    int found = -1;
    for (int i = 0; i < sCallbackCount; i++)
    {
        if (sCallbacks[i].event == e)
        {
            found = i;
            break;
        }
    }
    if (callback == NULL)
    {
        if (found >= 0)
        {
            sCallbacks[found] = sCallbacks[sCallbackCount - 1];
            sCallbackCount--;
        }
    }
    else if (found >= 0)
    {
        sCallbacks[found].callback = callback;
    }
    else if (sCallbackCount < MAX_CALLBACKS)
    {
        sCallbacks[sCallbackCount].event = e;
        sCallbacks[sCallbackCount].callback = callback;
        sCallbackCount++;
    }
    else
    {
        fprintf(stderr, "robot: bridge callback table full, event %llu dropped\n", (unsigned long long)e);
    }
    bool attached = sAttached;
    RobotStandInCalls robot = sRobot;
    pthread_mutex_unlock(&sLock);
    if (attached && robot.set_callback != NULL)
    {
        robot.set_callback(e, callback);
    }
}

EXPORT void UnitySendEvent(uint64_t e, void* info, uint64_t tag)
{
    RobotStandInCalls robot;
    if (GetRobot(&robot) && robot.send_event != NULL)
    {
        robot.send_event(e, info, tag);
        return;
    }
    /* Nobody to answer a synchronous read: leave the app's shared buffer an empty string / 0. */
    uint32_t type = (uint32_t)(e >> 32);
    if (info != NULL && type != EVENT_TYPE_SET_VALUE && type != EVENT_TYPE_PERFORM_ACTION)
    {
        memset(info, 0, 4);
    }
}

EXPORT void UnitySendEventWithString(uint64_t e, const char* info, uint64_t tag)
{
    RobotStandInCalls robot;
    if (GetRobot(&robot) && robot.send_string != NULL)
    {
        robot.send_string(e, info, tag);
    }
}

EXPORT void UnitySendEventWithNumber(uint64_t e, uint64_t info, uint64_t tag)
{
    RobotStandInCalls robot;
    if (GetRobot(&robot) && robot.send_number != NULL)
    {
        robot.send_number(e, info, tag);
    }
}
