/*
 * Defines the types that XmlSerializer fills from the service's XML replies, each ResultSet class
 * mapping a <result> root. Posts and tags are read from attributes of repeated <post> and <tag>
 * elements, the update time from an <update> element, and the add/delete status from a nested
 * result element's code attribute. ResultSetSimple turns that status text into a ResultType, and
 * SomethingWentWrongException is what PostManager raises on a failure status. Tag defines
 * equality, hashing and ordering by name and count.
 */
using System;
using System.Linq;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Evderen.PExplorer.DeliciousPlugin.DeliciousAPI.ResultSets
{
    /// <summary>
    /// Every field is read from the XML attribute of the same name, so a &lt;post&gt; element
    /// lacking an attribute leaves that field null.
    /// </summary>
    [Serializable()]
    public class Post
    {
        [XmlAttribute()]
        public string href;

        //desription
        [XmlAttribute()]
        public string description;

        [XmlAttribute()]
        public string hash;

        [XmlAttribute()]
        public string tag;

        //notes
        [XmlAttribute()]
        public string extended;

        [XmlAttribute()]
        public string others;

        [XmlAttribute()]
        public string time;

        public Post()
        {
        }

        /// <summary>
        /// Sets only the four fields an add request sends; hash, others and time stay null.
        /// </summary>
        public Post(String url_, String description_, String extended_, String tag_)
        {
            href = url_;
            description = description_;
            extended = extended_;
            tag = tag_;
        }
        public override string ToString()
        {
            return String.Format("{0} : {1} : {2} : {3}", href, tag, description, extended);
        }
    }

    /* 
    Result set from received from the following API calls:
    * https://api.del.icio.us/v1/posts/recent
    * https://api.del.icio.us/v1/posts/get
    * https://api.del.icio.us/v1/posts/all
    */

    [Serializable()]
    [XmlRootAttribute("result")]
    public class ResultSetPost
    {
        /// <summary>
        /// Matches &lt;posts&gt;&lt;post .../&gt;...&lt;/posts&gt; directly under the root element.
        /// </summary>
        [XmlArray("posts")]
        [XmlArrayItem("post")]
        public Post[] posts;
    }

    public class SomethingWentWrongException : Exception
    {
        /// <summary>
        /// The constructor logs the exception as an error as soon as it is created, so each new
        /// instance is logged whether or not it is thrown.
        /// </summary>
        public SomethingWentWrongException() : base("Delicious exception. Some thing went wrong.")
        {
            Core.Util.Logging.Error(this);
        }
    }

    /// <summary>
    /// Holds the status text from the code attribute of the inner result element, for example
    /// code="done".
    /// </summary>
    [Serializable()]
    [XmlRootAttribute("result")]
    public class code
    {
        [XmlAttribute("code")]
        public string result;
       
    }

    /// <summary>
    /// Result Set for API calls generating simple reply
    /// https://api.del.icio.us/v1/posts/add
    /// https://api.del.icio.us/v1/posts/delete
    /// </summary>
    [Serializable()]
    [XmlRootAttribute("result")]
    public class ResultSetSimple
    {
        /// <summary>
        /// The reply is expected as &lt;result&gt;&lt;result code="..."/&gt;&lt;/result&gt;; this
        /// field binds the inner element.
        /// </summary>
        [XmlElement("result")]
        public code code;

        public ResultType Result
        {
            get { 
                // The text is converted on every read rather than stored.
                return StringToResultType(code.result);
            }            
        }
        static ResultType StringToResultType(String str)
        {
            switch (str)
            {
                case "done":
                    return ResultType.DONE;
                case "item not found":
                    return ResultType.ITEM_NOT_FOUND;
                case "something went wrong":
                    return ResultType.SOMETHING_WENT_WRONG;                
            }
            // Any other text, including null, reaches this throw, so an unknown status surfaces as
            // an exception from Result rather than a default value.
            throw new Exception("Unsupported string");
        }
    }

    [Serializable()]
    public class Tag : IComparable<Tag>
    {
        /// <summary>
        /// count and tag come from the attributes of those names on a &lt;tag&gt; element.
        /// </summary>
        [XmlAttribute("count")]
        public int count;

        [XmlAttribute("tag")]
        public string tag;

        public Tag() {}

        public Tag(string tag_, int count_)
        {

            tag = tag_;
            count = count_;
        }

        /// <summary>
        /// Two tags are equal only when both name and count match; TagEqualityComparer in
        /// TagManager compares names alone.
        /// </summary>
        public override bool Equals(object obj)
        {
            Tag o = obj as Tag;
            return (o != null && o.tag == tag && o.count == count);
        }

        public override int GetHashCode()
        {
            // Matches Equals: a null name hashes as 0, so Tag(null, 5) hashes to 5.
            return (tag == null ? 0 : tag.GetHashCode()) ^ count;
        }
        public override string ToString()
        {
            return String.Format("{0} : {1}", tag, count);
        }

        #region IComparable<Tag> Members

        public int CompareTo(Tag other)
        {
            // Orders by name alone using culture-sensitive string comparison, so two tags with one
            // name and different counts compare as 0 while Equals reports them different.
            return tag.CompareTo(other.tag);
        }

        #endregion
    }

    /* 
     Result set from received from the following API calls:
     * https://api.del.icio.us/v1/tags/get
     */
    [Serializable()]
    [XmlRootAttribute("result")]
    public class ResultSetTag
    {
        [XmlArray("tags")]
        [XmlArrayItem("tag")]
        public Tag[] tags;
    }

    [Serializable()]
    public class UpdateTime
    {
        [XmlAttribute("time")]
        public string time;
    }

    /* 
     Result set from received from the following API calls:
     * https://api.del.icio.us/v1/posts/update
     */
    [Serializable()]
    [XmlRootAttribute("result")]
    public class ResultSetUpdateTime
    {
        /// <summary>
        /// Bound to the &lt;update&gt; child, whose time attribute GetLastUpdateTime returns as
        /// text.
        /// </summary>
        [XmlElement("update")]      
        public UpdateTime updateTime;

    }
    }
