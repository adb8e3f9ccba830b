/*
 * A fixed-capacity circular queue over an array, where Front sits one slot before the oldest
 * element and Rear on the newest, both starting at -1. EnQueue advances Rear and DeQueue advances
 * Front modulo MaxSize; a full enqueue is dropped and an empty dequeue returns default(T).
 */
namespace Miverio.IA.Client.Navigation {
    public class CSeqQueue<T> {
        public int MaxSize {
            //队列类大小
            get => _MaxSize;
            set => _MaxSize = value;
        }

        public int Front {
            //队首指针
            get => _Front;
            set => _Front = value;
        }

        public int Rear {
            //队尾指针
            get => _Rear;
            set => _Rear = value;
        }

        /// <summary>
        /// Indexes the raw backing array, not positions relative to Front.
        /// </summary>
        public T this[int index]
        {
            get => _Data[index];
            set => _Data[index] = value;
        }

        public CSeqQueue() : this(0)
        {
        }

        public CSeqQueue(int size) {
            //构造函数，用于初始化队列类
            _Data = new T[size];
            _MaxSize = size;
            _Front = _Rear = -1;
        }

        /// <summary>
        /// While Front is -1 all MaxSize slots fill; once Front moves, one slot stays free so full
        /// differs from empty. A zero-size queue counts as full.
        /// </summary>
        public bool IsFull() {
            //函数功能：判断并返回判断队列是否已满的结果
            if (_Front == -1 && _Rear == _MaxSize - 1 ||
                (_Rear + 1) % _MaxSize == _Front)
                return true;
            return false;
        }

        public void Clear() {
            _Front = _Rear = -1;
        }

        public bool IsEmpty() {
            //函数功能：判断并返回判断队列是否为空的结果
            if (_Front == _Rear)
                return true;
            return false;
        }

        public void EnQueue(T elem) {
            //函数功能：新元素入队
            if (IsFull())
                return;

            _Rear = (_Rear + 1) % _MaxSize;
            _Data[_Rear] = elem;
        }

        public T DeQueue() {
            //函数功能：首元素出队，并返回首元素
            if (IsEmpty())
                return default(T);

            _Front = (_Front + 1) % _MaxSize;
            return _Data[_Front];
        }

        public T GetFront() {
            //函数功能：取首元素，并返回首元素
            if (IsEmpty())
                return default(T);

            return _Data[(_Front + 1) % _MaxSize];
        }

        /// <summary>
        /// Example: size 4, three enqueues give Rear 2 and length 3; one dequeue gives Front 0 and
        /// length (2-0+4)%4 = 2.
        /// </summary>
        public int GetLength() {
            //函数功能：获取队列长度
            return _Front == -1 ? _Rear + 1 : (_Rear - _Front + _MaxSize) % _MaxSize;
        }

        private int _MaxSize; //队列类最大容量
        private T[] _Data; //队列类实例
        private int _Front; //队列类的队首指针
        private int _Rear; //队列的队尾指针
    }
}
