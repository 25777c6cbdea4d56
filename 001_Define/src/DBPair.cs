/*
 * Plain record that pairs an int id, a string key and a double value.
 */
using UnityEngine;

public class DBPair
{
    public int id;
    public string key;
    public double value;
}
