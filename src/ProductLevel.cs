/*
 * Enumerates three product levels: Full, Lite and Free.
 */
using UnityEngine;

public enum ProductLevel { Full, Lite, Free }	
