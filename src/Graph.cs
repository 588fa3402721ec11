/*
 * Plain container for a node list plus a minimum-distance value of 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class Graph {

    public List<Node> nodes;

    public float min_dist = 2f;

    public Graph() {
        nodes = new List<Node>();
    }
}
