-- The test database of both stand-ins: two tables joined by a foreign key, a view and a sequence.
CREATE TABLE customers (
	id INT AUTO_INCREMENT PRIMARY KEY,
	name VARCHAR(50) NOT NULL,
	email VARCHAR(100) UNIQUE,
	balance DECIMAL(10,2),
	name_upper VARCHAR(50) AS (UPPER(name)) VIRTUAL
);
CREATE TABLE orders (
	id INT AUTO_INCREMENT PRIMARY KEY,
	customer_id INT NOT NULL,
	placed DATETIME,
	CONSTRAINT fk_orders_customer FOREIGN KEY (customer_id) REFERENCES customers (id)
);
CREATE VIEW customer_orders AS SELECT c.name, o.id AS order_id FROM customers c JOIN orders o ON o.customer_id = c.id;
CREATE SEQUENCE orders_seq;
-- A table of the same name in another schema that the login can read: its keys are not these.
CREATE DATABASE IF NOT EXISTS spgother;
CREATE OR REPLACE TABLE spgother.orders (customer_id INT PRIMARY KEY, placed DATETIME);
EXECUTE IMMEDIATE CONCAT('GRANT SELECT ON spgother.* TO ', QUOTE(DATABASE()));
