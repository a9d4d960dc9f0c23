using UnityEngine;
using UnityScript.Lang;

///Данные, используемые алгоритмом Дейкстры
[System.Serializable]
public struct Vertex
{

        ///Стоимость пути до вершины
        public float cost;

        ///Предыдущая вершина
        [System.NonSerialized]
        public WayPoint previous;

        ///флаг просмотра вершины
        public bool done;


}
