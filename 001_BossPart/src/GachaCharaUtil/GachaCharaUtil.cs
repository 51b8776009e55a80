/*
 * Helpers for pairing character data and walking through the pairs. CharaDifference holds a before
 * and an after TUserChar and converts implicitly in both directions, so it can be used wherever a
 * TUserChar is expected. Pair holds two values, and Pair<T> fixes the first value to a
 * CharaDifference and converts to a Pair of TUserChar by keeping only After. Iterator stores a
 * list of pairs with a cursor that Next and Previous move. Its foreach support goes through
 * IteratorEnumerator, which keeps its own position and never moves that cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GachaCharaUtil
{
    /// <summary>
    /// 扱いやすくしたTUserChar
    /// Before - 変更前
    /// After - 変更後
    /// </summary>
    public class CharaDifference : IGetTUserChar
    {
        public CharaDifference(TUserChar before, TUserChar after)
        {
            Before = before;
            After = after;
        }
        public TUserChar Before { get; private set; }
        public TUserChar After { get; set; }
        /// <summary>
        /// Only BaseMaxLv, Hp, Attack and Plus are compared. For example, Hp 100 before and 120
        /// after makes hpCheck false, so result is false and the method returns true.
        /// </summary>
        public bool IsDiffer()
        {
            bool levelCheck = Before.BaseMaxLv == After.BaseMaxLv;
            bool hpCheck = Before.Hp == After.Hp;
            bool attackCheck = Before.Attack == After.Attack;
            bool plusCheck = Before.Plus == After.Plus;
            bool result = levelCheck && hpCheck && attackCheck && plusCheck;
            return !result;
        }

        /// <summary>
        /// The conversion yields After, so code that treats the difference as a TUserChar sees the
        /// changed state.
        /// </summary>
        public static implicit operator TUserChar(CharaDifference dif)
        {
            return dif.After;
        }

        public static implicit operator CharaDifference(TUserChar c)
        {
            // Before and After are the same object here, so IsDiffer on the result is false.
            return new CharaDifference(c, c);
        }
    }

    /// <summary>
    /// 二つのデータを一纏めにしたもの
    /// </summary>
    public class Pair<T1, T2>
    {

        public Pair(T1 item1, T2 item2)
        {
            this.Item1 = item1;
            this.Item2 = item2;
        }

        public T1 Item1 { get; set; }
        public T2 Item2 { get; set; }

        public override string ToString()
        {
            return String.Format("<{0}, {1}>", Item1, Item2);
        }
    }

    /// <summary>
    /// Item1 をTUserCharに変更したもの
    /// </summary>
    public class Pair<T> : Pair<CharaDifference, T>
    {

        public Pair(CharaDifference item1, T item2)
            : base(item1, item2)
        {
        }

        public static implicit operator Pair<TUserChar, T>(Pair<T> pair)
        {
            // Before is dropped, so the converted pair holds only the changed character.
            return new Pair<TUserChar, T>(pair.Item1.After, pair.Item2);
        }
    }

    /// <summary>
    /// 二つのデータを同じインデックスで参照できるIterator
    /// </summary>
    public class Iterator<T1, T2> : IEnumerable, IEnumerable<Pair<T1, T2>>
    {
        /// <summary>
        /// The constructor that takes a list replaces this list with the caller's list rather than
        /// a copy, so later changes to that list show up here.
        /// </summary>
        List<Pair<T1, T2>> List = new List<Pair<T1, T2>>();

        public Iterator(List<Pair<T1, T2>> list)
        {
            this.List = list;
            // Max is captured here and then updated only by Add, so items added to the list
            // outside Add are not counted. A null list throws at Count.
            Max = List.Count;
        }

        public Iterator()
        {
        }
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return (System.Collections.IEnumerator)GetEnumerator();
        }
        /// <summary>
        /// 現在のIndex
        /// </summary>
        public int Index { get; private set; }
        /// <summary>
        /// List.Count
        /// </summary>
        public int Max { get; private set; }

        /// <summary>
        /// Pair型の要素を追加
        /// </summary>
        public Iterator<T1, T2> Add(Pair<T1, T2> item)
        {
            // A null pair is ignored and Max stays unchanged. The method returns this so calls can
            // be chained.
            if (item != null)
            {
                List.Add(item);
                Max = List.Count;
            }
            return this;
        }

        /// <summary>
        /// T1型 T2型のデータをセットで追加
        /// </summary>
        public Iterator<T1, T2> Add(T1 item1, T2 item2)
        {
            Pair<T1, T2> pair = new Pair<T1, T2>(item1, item2);
            return Add(pair);
        }

        /// <summary>
        /// 現在のIndexの要素を返す
        /// </summary>
        public Pair<T1, T2> Current
        {
            get
            {
                // Index starts at 0, so reading Current on an empty iterator throws from the list
                // indexer.
                return List[Index];
            }
        }

        /// <summary>
        /// 次の要素を返す
        /// 次の要素が存在しない場合は Nullを返す
        /// </summary>
        public Pair<T1, T2> Next
        {
            get
            {
                // With Max 3, successive reads move Index from 0 to 1 and then 2, and the next
                // read returns null and leaves Index at 2.
                if (Index < Max - 1)
                {
                    Index++;
                    return List[Index];
                }
                return null;
            }
        }

        /// <summary>
        /// 次の要素があるか
        /// あったら true
        /// </summary>
        public bool HasNext()
        {
            return Index < Max - 1;
        }

        /// <summary>
        /// 前の要素を返す
        /// 存在しなかった場合は Nullを返す
        /// </summary>
        public Pair<T1, T2> Previous
        {
            get
            {
                // Index never goes below 0, and a read at 0 returns null without moving.
                if (Index > 0)
                {
                    Index--;
                    return List[Index];
                }
                return null;
            }
        }

        /// <summary>
        /// 前の要素があるか
        /// あったら true
        /// </summary>
        public bool HasPrevious()
        {
            return Index > 0;
        }

        public Pair<T1, T2> this[int index]
        {
            get
            {
                return List[index];
            }
        }


        /// <summary>
        /// Each call returns a new enumerator that starts before the first item, so enumerating
        /// does not move Index and can run more than once.
        /// </summary>
        public IEnumerator<Pair<T1, T2>> GetEnumerator()
        {
            return new IteratorEnumerator<T1, T2>(this);
        }
    }

    public class IteratorEnumerator<T1, T2> : IEnumerator<Pair<T1, T2>>
    {

        Iterator<T1, T2> it;
        int index = -1;

        public IteratorEnumerator(Iterator<T1, T2> iterator)
        {
            it = iterator;
        }
        object System.Collections.IEnumerator.Current
        {
            get
            {
                return (object)Current;
            }
        }

        public bool MoveNext()
        {
            index++;
            // Max is read on each call, so pairs added through Add during enumeration are still
            // visited.
            return index < it.Max;
        }

        public Pair<T1, T2> Current
        {
            get
            {
                // Reading Current before the first MoveNext uses index -1 and throws from the list
                // indexer.
                return it[index];
            }
        }
        public void Reset()
        {
            index = -1;
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
