/*
 * Stand-in for Dijkstra_Cpp.dll, the native shortest-path library that
 * Jalvatia.Model.Base.TXNetworkDijkstra (exportCppParallelShortestPathQueue) and
 * Jalvatia.Model.Base.Dijkstra (exportCppParallelShortestPathQueueWithCost) call.
 * Built as libDijkstra_Cpp.so, which Mono loads for "Dijkstra_Cpp.dll".
 *
 * From every node it runs Dijkstra over the graph the caller hands in and writes, for
 * each target j, the node before j on the cheapest path from i: refNode[i * nodeCount + j].
 * Unreached targets get -1. The WithCost form also writes that path's cost into
 * costMatrix[i * nodeCount + j] (FLT_MAX when unreached), which the caller reads back.
 * threadCount is taken but the sources run one after another.
 */
#include <float.h>
#include <stdlib.h>

typedef struct { int id; float cost; } CostValue;
typedef struct { int len; int currentIndex; CostValue data_list[50]; } CostGraph;

typedef struct { float dist; int node; } HeapItem;

static void heap_push(HeapItem *heap, int *size, HeapItem item)
{
    int i = (*size)++;
    while (i > 0 && heap[(i - 1) / 2].dist > item.dist) {
        heap[i] = heap[(i - 1) / 2];
        i = (i - 1) / 2;
    }
    heap[i] = item;
}

static HeapItem heap_pop(HeapItem *heap, int *size)
{
    HeapItem top = heap[0], last = heap[--(*size)];
    int i = 0;
    for (;;) {
        int child = 2 * i + 1;
        if (child >= *size) break;
        if (child + 1 < *size && heap[child + 1].dist < heap[child].dist) child++;
        if (heap[child].dist >= last.dist) break;
        heap[i] = heap[child];
        i = child;
    }
    heap[i] = last;
    return top;
}

static void shortest_paths(int *refNode, float *costMatrix, CostGraph *graph, int nodeCount)
{
    int edgeCount = 0;
    for (int i = 0; i < nodeCount; i++) edgeCount += graph[i].currentIndex;

    float *dist = malloc(sizeof(float) * (nodeCount > 0 ? nodeCount : 1));
    HeapItem *heap = malloc(sizeof(HeapItem) * (edgeCount + 1));

    for (int source = 0; source < nodeCount; source++) {
        int *prev = refNode + (long)source * nodeCount;
        int size = 0;
        for (int j = 0; j < nodeCount; j++) { dist[j] = -1; prev[j] = -1; }
        dist[source] = 0;
        heap_push(heap, &size, (HeapItem){ 0, source });

        while (size > 0) {
            HeapItem cur = heap_pop(heap, &size);
            if (cur.dist > dist[cur.node]) continue;
            CostGraph *g = &graph[cur.node];
            for (int k = 0; k < g->currentIndex && k < 50; k++) {
                int next = g->data_list[k].id;
                float d = cur.dist + g->data_list[k].cost;
                if (next < 0 || next >= nodeCount) continue;
                if (dist[next] < 0 || d < dist[next]) {
                    dist[next] = d;
                    prev[next] = cur.node;
                    heap_push(heap, &size, (HeapItem){ d, next });
                }
            }
        }
        if (costMatrix)
            for (int j = 0; j < nodeCount; j++)
                costMatrix[(long)source * nodeCount + j] = dist[j] < 0 ? FLT_MAX : dist[j];
    }
    free(dist);
    free(heap);
}

void exportCppParallelShortestPathQueue(int *refNode, CostGraph *graph, int nodeCount, int threadCount)
{
    shortest_paths(refNode, NULL, graph, nodeCount);
}

void exportCppParallelShortestPathQueueWithCost(int *refNode, float *costMatrix, CostGraph *graph, int nodeCount, int threadCount)
{
    shortest_paths(refNode, costMatrix, graph, nodeCount);
}
