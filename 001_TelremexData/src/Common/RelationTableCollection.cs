using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telremex.Data.Common
{
    /// <summary>
    /// RelationTableCollection 클래스는 관계 표 구문의 조인 구문을 정의한 클래스입니다.
    /// </summary>
    public abstract class RelationTableCollection : SqlComponentContainerBase, ITableCollection, IEnumerable
    {
        /// <summary>
        /// RelationTableCollection 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="container">ISqlContainer 인스턴스입니다.</param>
        public RelationTableCollection(ISqlContainer container)
        {
            // The container is set before any join is created, so derived factories can reach it
            // from their first call.
            this.SetSqlContainer(container);
        }

        /// <summary>
        /// RelationTableCollection.CrossJoin 메서드는 이 RelationTableCollection에 대해 지정된 표에서 현재 표를 조인 대상으로
        /// 한 CROSS 조인 구문을 정의합니다.
        /// </summary>
        /// <param name="dataSchema">DataSchema 인스턴스입니다.</param>
        /// <returns>CrossJoin 인스턴스가 반환됩니다.</returns>
        public CrossJoin CrossJoin(object dataSchema)
        {
            return this.CreateCrossJoin(dataSchema);
        }

        /// <summary>
        /// RelationTableCollection.InnerJoin 메서드는 이 RelationTableCollection에 대해 지정된 표에서 현재 표를 조인 대상으로
        /// 한 INNER 조인 구문을 정의합니다.
        /// </summary>
        /// <param name="dataSchema">DataSchema 인스턴스입니다.</param>
        /// <returns>InnerJoin 인스턴스가 반환됩니다.</returns>
        public InnerJoin InnerJoin(object dataSchema)
        {
            return this.CreateInnerJoin(dataSchema);
        }

        /// <summary>
        /// RelationTableCollection.LeftOuterJoin 메서드는 이 RelationTableCollection에 대해 지정된 표에서 현재 표를 조인 대상으로
        /// 한 LEFT OUTER 조인 구문을 정의합니다.
        /// </summary>
        /// <param name="dataSchema">DataSchema 인스턴스입니다.</param>
        /// <returns>OuterJoin 인스턴스가 반환됩니다.</returns>
        public OuterJoin LeftOuterJoin(object dataSchema)
        {
            return this.CreateLeftOuterJoin(dataSchema);
        }

        /// <summary>
        /// RelationTableCollection.RightOuterJoin 메서드는 이 RelationTableCollection에 대해 지정된 표에서 현재 표를 조인 대상으로
        /// 한 RIGHT OUTER 조인 구문을 정의합니다.
        /// </summary>
        /// <param name="dataSchema">DataSchema 인스턴스입니다.</param>
        /// <returns>OuterJoin 인스턴스가 반환됩니다.</returns>
        public OuterJoin RightOuterJoin(object dataSchema)
        {
            return this.CreateRightOuterJoin(dataSchema);
        }

        /// <summary>
        /// RelationTableCollection.FullOuterJoin 메서드는 이 RelationTableCollection에 대해 지정된 표에서 현재 표를 조인 대상으로
        /// 한 FULL OUTER 조인 구문을 정의합니다.
        /// </summary>
        /// <param name="dataSchema">DataSchema 인스턴스입니다.</param>
        /// <returns>OuterJoin 인스턴스가 반환됩니다.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public OuterJoin FullOuterJoin(object dataSchema)
        {
            return this.CreateFullOuterJoin(dataSchema);
        }

        /// <summary>
        /// By default this throws NotSupportedException; a derived class overrides it to build a
        /// CROSS join for an engine that supports it.
        /// </summary>
        protected virtual CrossJoin CreateCrossJoin(object dataSchema)
        {
            throw new NotSupportedException();
        }

        protected virtual InnerJoin CreateInnerJoin(object dataSchema)
        {
            throw new NotSupportedException();
        }

        protected virtual OuterJoin CreateLeftOuterJoin(object dataSchema)
        {
            throw new NotSupportedException();
        }

        protected virtual OuterJoin CreateRightOuterJoin(object dataSchema)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// FULL OUTER join is hidden as Advanced in the editor, and it throws NotSupportedException
        /// here until a derived class implements it.
        /// </summary>
        protected virtual OuterJoin CreateFullOuterJoin(object dataSchema)
        {
            throw new NotSupportedException();
        }

        #region ITableCollection 구성원

        /// <summary>
        /// The explicit interface indexer and the public indexer both defer to GetTableComponent,
        /// so a lookup gives the same table either way.
        /// </summary>
        ITableComponent ITableCollection.this[object dataSchema]
        {
            get { return this.GetTableComponent(dataSchema); }
        }

        #endregion

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TableComponent this[object dataSchema]
        {
            get { return this.GetTableComponent(dataSchema); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract IEnumerator GetEnumerator();

        protected abstract TableComponent GetTableComponent(object dataSchema);

        /// <summary>
        /// 첫 번째 표 Schema 구조체 개체를 가져오거나 설정합니다.
        /// </summary>
        public object FirstDataSchema
        {
            get { return this.GetFirstDataSchema(); }
            set { this.SetFirstDataSchema(value); }
        }

        protected abstract object GetFirstDataSchema();

        protected abstract void SetFirstDataSchema(object dataSchema);
    }
}
