/*
 * Serializable int-backed enum of eleven members, numbered 0 to 10 in declaration order.
 */
using System;

[Serializable()]
public enum CursorState : int { arrow, hammer, hand, aerin, tillian, gryphon, lense, mortessa, golem, sonya, fawn }
