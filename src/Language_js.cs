/*
 * Serializable int-backed enum of eight languages, Chinese as 0 through Japanese as 7.
 */
using System;

[Serializable()]
public enum Language_js : int { Chinese, English, German, French, Italian, Russian, Spanish, Japanese }
