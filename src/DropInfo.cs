/*
 * Serializable drop entry: an item with its level, rate and amount.
 */
using UnityEngine;


[System.Serializable]
public class DropInfo  {

    public int level;
    public Item item;
    public float rate;
    public int amount;

}
