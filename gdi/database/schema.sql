-- The TIFF server's DB back end (ts_backend = DB): documents as blobs and their annotation XML.
-- Table and column names are the ts_image_* and ts_annotation_* settings of web.config.
CREATE TABLE IF NOT EXISTS ts_images (
  doc_key VARCHAR(255) NOT NULL PRIMARY KEY,
  image LONGBLOB
);

CREATE TABLE IF NOT EXISTS ts_annotations (
  doc_key VARCHAR(255) NOT NULL PRIMARY KEY,
  annotations LONGTEXT
);
